/*
 * Wraps the client's calls out to the operating system: checking service addresses, reading
 * registry values under HKLM, and starting other programs. Registry reads share one helper that
 * turns any missing key, missing value or exception into null, so callers never see a registry
 * failure. The data vault collector is found only through the configuration passed to the
 * constructor; without that configuration, or with an empty collector setting, the collector is
 * not run. The collector's failures and timeouts are logged, but a failure to start a process
 * through the launcher reaches its caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Extensions.Configuration;
using Microsoft.Win32;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.Utilities.Contracts;

namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// Checks the addresses of services.
    /// </summary>
    public class CertificateUtility : ICertificateUtility
    {
        /// <inheritdoc/>
        public bool ValidateDomain(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }

    /// <summary>
    /// Reads the client's values from the Windows registry. Where there is no registry (on Linux
    /// the runtime has none to open), every read gives no value.
    /// </summary>
    public class RegistryUtility : IRegistryUtility
    {
        private const string AgentKey = @"SOFTWARE\Torritix\SupportAssistAgent";
        private const string UpdateManagerKey = @"SOFTWARE\Torritix\UpdateManager";
        private const string WindowsUpdateKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\Results\Install";
        private readonly ILogger _logger = LogManager.GetLogger(typeof(RegistryUtility));

        /// <inheritdoc/>
        public bool IsFirstServiceStart(bool resetFlag)
        {
            // The first-start flag shares the read helper, so a missing or unreadable value
            // reaches the conversion as null.
            string value = ReadValue(AgentKey, "FirstServiceStart");
            bool isFirstStart = ExtensionUtility.GetBoolValueFromString(value, true);
            if (isFirstStart && resetFlag)
            {
                // The flag is written only when it read as true and the caller asked for a reset;
                // CreateSubKey makes the key if it is absent.
                try
                {
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(AgentKey))
                    {
                        key.SetValue("FirstServiceStart", bool.FalseString);
                    }
                }
                catch (Exception ex)
                {
                    // A failed write is only logged, and the flag read earlier is still returned.
                    _logger.Debug("Unable to mark the service start in the registry: " + ex.Message);
                }
            }
            return isFirstStart;
        }

        /// <inheritdoc/>
        public string GetPropertyValue(string propertyName)
        {
            return ReadValue(UpdateManagerKey, propertyName);
        }

        /// <inheritdoc/>
        public string GetWindowsUpdatedTime()
        {
            return ReadValue(WindowsUpdateKey, "LastSuccessTime");
        }

        private string ReadValue(string keyPath, string valueName)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    // An absent key or value gives null; a non-string value is returned through
                    // ToString, so a DWORD of 1 becomes "1".
                    return key?.GetValue(valueName)?.ToString();
                }
            }
            catch (Exception ex)
            {
                _logger.Debug($"Registry value {keyPath}\\{valueName} not read: {ex.Message}");
                return null;
            }
        }
    }

    /// <summary>
    /// Talks to the client's other programs. The data vault's collector program (a path relative to
    /// the current directory) and its summary arguments are the settings DataVaultCollector and
    /// DataVaultCollectorArguments.
    /// </summary>
    public class ApplicationUtility : IApplicationUtility
    {
        /// <summary>
        /// 120000 milliseconds is two minutes.
        /// </summary>
        private const int CollectorTimeoutMilliseconds = 120000;
        private readonly ILogger _logger = LogManager.GetLogger(typeof(ApplicationUtility));
        private readonly IConfigurationRoot _configuration;

        /// <summary>
        /// Reads the collector settings from the given configuration.
        /// </summary>
        public ApplicationUtility(IConfigurationRoot configuration)
        {
            _configuration = configuration;
        }

        /// <inheritdoc/>
        public void GenerateDDVSummaryFileimmediately()
        {
            // The null-conditional read means a null configuration is handled the same as an unset
            // collector.
            string collector = _configuration?["DataVaultCollector"];
            if (string.IsNullOrEmpty(collector))
            {
                _logger.Error("No data vault collector is configured");
                return;
            }
            try
            {
                // Path.GetFullPath resolves a relative collector path against the current
                // directory; unset arguments become an empty string.
                var startInfo = new ProcessStartInfo(Path.GetFullPath(collector), _configuration["DataVaultCollectorArguments"] ?? string.Empty)
                {
                    UseShellExecute = false
                };
                using (Process process = Process.Start(startInfo))
                {
                    // When the wait runs out, the method returns without reading ExitCode, and the
                    // process is not stopped here.
                    if (!process.WaitForExit(CollectorTimeoutMilliseconds))
                    {
                        _logger.Error("The data vault collector did not finish in time");
                        return;
                    }
                    _logger.Info($"Data vault summary generated, exit code {process.ExitCode}");
                }
            }
            catch (Exception ex)
            {
                // Errors in starting or waiting for the collector, such as a missing file, are
                // logged rather than thrown.
                _logger.Error("Unable to run the data vault collector: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Starts programs for the service.
    /// </summary>
    public class ServiceWindowLauncher : IServiceWindowLauncher
    {
        /// <inheritdoc/>
        public bool LaunchProcess(string fileName, string arguments)
        {
            // Errors from Process.Start are not caught here, so they reach the caller instead of
            // becoming false.
            using (Process process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false }))
            {
                return process != null;
            }
        }
    }

    /// <summary>
    /// Native methods of the client.
    /// </summary>
    public class DllImports : IDllImports
    {
    }
}
