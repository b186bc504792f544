using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.Utilities.Contracts;

namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    /// <summary>
    /// Arguments of the upgrade program.
    /// </summary>
    public enum EProcessArgument
    {
        AutoUpgrade
    }

    /// <summary>
    /// Asks the update catalog for newer versions.
    /// </summary>
    public interface IAutoUpdate
    {
        /// <summary>
        /// Whether the catalog holds a newer client for the project type, or a newer update manager,
        /// than the installed ones.
        /// </summary>
        bool CheckForAutoUpdate(string installedVersion, string projectType, string dmInstalledVersion, WebProxy proxy);
    }

    /// <summary>
    /// Reads the update catalog at the UpdateCatalogUrl setting: <c>{"Client":{"Consumer":"x.x.x.x",…},"UpdateManager":"x.x.x.x"}</c>.
    /// </summary>
    public class AutoUpdate : IAutoUpdate
    {
        private readonly ILogger _logger = LogManager.GetLogger(typeof(AutoUpdate));
        private readonly IConfigurationRoot _configuration;

        /// <summary>
        /// Reads the catalog address from the given configuration.
        /// </summary>
        public AutoUpdate(IConfigurationRoot configuration)
        {
            _configuration = configuration;
        }

        /// <inheritdoc/>
        public bool CheckForAutoUpdate(string installedVersion, string projectType, string dmInstalledVersion, WebProxy proxy)
        {
            try
            {
                using (var handler = new HttpClientHandler { Proxy = proxy, UseProxy = proxy != null })
                using (var client = new HttpClient(handler))
                using (JsonDocument catalog = JsonDocument.Parse(client.GetStringAsync(_configuration?["UpdateCatalogUrl"]).GetAwaiter().GetResult()))
                {
                    bool newerClient = catalog.RootElement.TryGetProperty("Client", out JsonElement clients)
                        && clients.TryGetProperty(projectType ?? string.Empty, out JsonElement clientVersion)
                        && IsNewer(clientVersion.GetString(), installedVersion);
                    bool newerUpdateManager = catalog.RootElement.TryGetProperty("UpdateManager", out JsonElement updateManagerVersion)
                        && IsNewer(updateManagerVersion.GetString(), dmInstalledVersion);
                    return newerClient || newerUpdateManager;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to read the update catalog: " + ex.Message);
                return false;
            }
        }

        private static bool IsNewer(string catalogVersion, string installedVersion)
        {
            if (!Version.TryParse(catalogVersion, out Version available))
            {
                return false;
            }
            return !Version.TryParse(installedVersion, out Version installed) || available > installed;
        }
    }

    /// <summary>
    /// Starts the client's upgrade program.
    /// </summary>
    public static class AutoUpgradeUtilities
    {
        /// <summary>
        /// File name of the upgrade program in the install bin folder.
        /// </summary>
        public const string UpgradeProgram = "UpgradeManager";

        /// <summary>
        /// Starts the upgrade program from the install bin folder with the argument.
        /// </summary>
        public static void InitiateAutoUpgradeSystemContext(EProcessArgument argument, string installBinDir, ICertificateUtility certificateUtility, IServiceWindowLauncher serviceWindowLauncher)
        {
            serviceWindowLauncher.LaunchProcess(Path.Combine(installBinDir, UpgradeProgram), argument.ToString());
        }
    }
}
