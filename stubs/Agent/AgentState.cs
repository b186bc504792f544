// Stand-in of what the agent service's other plugins know about the device (filled from a state
// file that the user writes); a stand-in, not the real agent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Torritix.SupportAssist.Client.DomainModel;

namespace Agent
{
    /// <summary>
    /// What the agent's other plugins would know, read from a JSON state file. The stand-in plugins
    /// answer from it and keep in it what the FileUpload plugin saves, for the rest of the run.
    /// </summary>
    public class AgentState
    {
        /// <summary>
        /// JSON settings of the state file and of the printed results: case-insensitive names,
        /// enums as their names, indented output.
        /// </summary>
        public static JsonSerializerOptions JsonOptions { get; } = CreateJsonOptions();

        /// <summary>Folder the agent works in (relative: to the state file's folder).</summary>
        public string DataFolder { get; set; }

        /// <summary>Folder copied into a missing data folder (relative: to the state file's folder); optional.</summary>
        public string SeedFolder { get; set; }

        /// <summary>The device.</summary>
        public DeviceDetails DeviceDetails { get; set; }

        /// <summary>The install; relative folders are made absolute against the data folder on load.</summary>
        public InstallDetails InstallDetails { get; set; }

        /// <summary>Application settings keyed by <see cref="EAppSetting"/> name.</summary>
        public Dictionary<string, string> AppSettings { get; set; } = NewDictionary<string>();

        /// <summary>User preferences keyed by <see cref="EPreference"/> name.</summary>
        public Dictionary<string, string> Preferences { get; set; } = NewDictionary<string>();

        /// <summary>Stored customer contacts.</summary>
        public List<CustomerContact> Contacts { get; set; } = new List<CustomerContact>();

        /// <summary>Registration of the device; null until registered.</summary>
        public RegisterResponse Registration { get; set; }

        /// <summary>Stored warranty.</summary>
        public WarrantyDetails Warranty { get; set; }

        /// <summary>Alerts reported in the heartbeat.</summary>
        public List<AlertDetails> Alerts { get; set; } = new List<AlertDetails>();

        /// <summary>Antivirus scans reported in the heartbeat.</summary>
        public List<ScanResult> ScanHistory { get; set; } = new List<ScanResult>();

        /// <summary>Crashes and BSODs in the last 24 hours.</summary>
        public int CrashCount { get; set; }

        /// <summary>Asset record of the device.</summary>
        public AssetDetails AssetDetails { get; set; }

        /// <summary>Subscription of the installed McAfee product.</summary>
        public McAfeeSubscriptionDetails McAfeeSubscription { get; set; }

        /// <summary>Installed antivirus products.</summary>
        public List<AntiVirusInformation> AntiVirusProducts { get; set; } = new List<AntiVirusInformation>();

        /// <summary>Proxy settings; null or empty address for none.</summary>
        public ProxyDetails Proxy { get; set; }

        /// <summary>Running states of the application.</summary>
        public List<AppState> AppStates { get; set; } = new List<AppState>();

        /// <summary>State of the connect toolkit.</summary>
        public TorritixConnectDetails TorritixConnect { get; set; }

        /// <summary>Device kind of the client.</summary>
        public EProjectType SubClientType { get; set; }

        /// <summary>Access token of the signed-in account; empty when anonymous.</summary>
        public string AccessToken { get; set; }

        /// <summary>Feature states keyed by <see cref="EFeatureName"/> name; a missing feature is off.</summary>
        public Dictionary<string, bool> FeatureStates { get; set; } = NewDictionary<bool>();

        /// <summary>Control logic keyed by <see cref="ERenewablePeriodFlow"/> name; a missing flow is allowed.</summary>
        public Dictionary<string, bool> ControlLogic { get; set; } = NewDictionary<bool>();

        /// <summary>Whether the client may upgrade itself.</summary>
        public bool AutoUpgradeAllowed { get; set; }

        /// <summary>Stored checksums keyed by <see cref="EDriverType"/> name.</summary>
        public Dictionary<string, string> CheckSums { get; set; } = NewDictionary<string>();

        /// <summary>
        /// Reads the state file. DataFolder and SeedFolder are resolved against the state file's
        /// folder, and every relative InstallDetails folder against DataFolder. A missing data
        /// folder is filled from the seed folder when one is set.
        /// </summary>
        public static AgentState Load(string stateFile)
        {
            string stateFolder = Path.GetDirectoryName(Path.GetFullPath(stateFile));
            AgentState state = JsonSerializer.Deserialize<AgentState>(File.ReadAllText(stateFile), JsonOptions)
                ?? throw new InvalidDataException($"State file {stateFile} is empty.");

            state.DataFolder = Path.GetFullPath(Path.Combine(stateFolder, string.IsNullOrEmpty(state.DataFolder) ? "data" : state.DataFolder));
            if (!string.IsNullOrEmpty(state.SeedFolder))
            {
                state.SeedFolder = Path.GetFullPath(Path.Combine(stateFolder, state.SeedFolder));
            }

            InstallDetails install = state.InstallDetails;
            if (install != null)
            {
                install.ProgramDataDir = MakeAbsolute(install.ProgramDataDir, state.DataFolder);
                install.ProgramDataDDVDir = MakeAbsolute(install.ProgramDataDDVDir, state.DataFolder);
                install.ProgramDataSREDir = MakeAbsolute(install.ProgramDataSREDir, state.DataFolder);
                install.ProgramDataBDBDir = MakeAbsolute(install.ProgramDataBDBDir, state.DataFolder);
                install.ProgramDataSARemidiationDir = MakeAbsolute(install.ProgramDataSARemidiationDir, state.DataFolder);
                install.InstallBinDir = MakeAbsolute(install.InstallBinDir, state.DataFolder);
            }

            state.UseCaseInsensitiveNames();

            if (!Directory.Exists(state.DataFolder) && !string.IsNullOrEmpty(state.SeedFolder) && Directory.Exists(state.SeedFolder))
            {
                Seed(state.SeedFolder, state.DataFolder);
            }
            return state;
        }

        /// <summary>
        /// A copy of the state with the field at the dotted path (such as DeviceDetails.InstallID)
        /// set to the JSON value; a value that is not JSON is taken as a string.
        /// </summary>
        public AgentState With(string path, string value)
        {
            JsonNode root = JsonSerializer.SerializeToNode(this, JsonOptions);
            string[] names = path.Split('.');
            JsonNode parent = root;
            foreach (string name in names[..^1])
            {
                parent = parent[name] ??= new JsonObject();
            }
            JsonNode node;
            try
            {
                node = JsonNode.Parse(value);
            }
            catch (JsonException)
            {
                node = JsonValue.Create(value);
            }
            parent[names[^1]] = node;
            AgentState state = root.Deserialize<AgentState>(JsonOptions);
            state.UseCaseInsensitiveNames();
            return state;
        }

        /// <summary>
        /// Names in the file may be written in any letter case.
        /// </summary>
        private void UseCaseInsensitiveNames()
        {
            AppSettings = new Dictionary<string, string>(AppSettings ?? NewDictionary<string>(), StringComparer.OrdinalIgnoreCase);
            Preferences = new Dictionary<string, string>(Preferences ?? NewDictionary<string>(), StringComparer.OrdinalIgnoreCase);
            FeatureStates = new Dictionary<string, bool>(FeatureStates ?? NewDictionary<bool>(), StringComparer.OrdinalIgnoreCase);
            ControlLogic = new Dictionary<string, bool>(ControlLogic ?? NewDictionary<bool>(), StringComparer.OrdinalIgnoreCase);
            CheckSums = new Dictionary<string, string>(CheckSums ?? NewDictionary<string>(), StringComparer.OrdinalIgnoreCase);
        }

        private static void Seed(string seedFolder, string dataFolder)
        {
            CopyFolder(seedFolder, dataFolder);

            // The plugin reads the OOBE data from Path.Combine(System, "oobe", "info") + "\\name", a
            // Windows path. Environment.SpecialFolder.System is empty on Linux, so that is the
            // relative folder "oobe/info" (which must exist) and the files "oobe/info\name": files
            // whose names hold a backslash, in folder "oobe". Git should not hold such names, so the
            // seed has them as oobe/info/name and they are copied here. On Windows both are the
            // same file already.
            string oobeInfo = Path.Combine(dataFolder, "oobe", "info");
            if (Path.DirectorySeparatorChar != '\\' && Directory.Exists(oobeInfo))
            {
                foreach (string file in Directory.GetFiles(oobeInfo))
                {
                    File.Copy(file, Path.Combine(dataFolder, "oobe", "info\\" + Path.GetFileName(file)), true);
                }
            }
        }

        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
            foreach (string folder in Directory.GetDirectories(source))
            {
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }

        private static string MakeAbsolute(string folder, string baseFolder)
        {
            return string.IsNullOrEmpty(folder) || Path.IsPathRooted(folder) ? folder : Path.GetFullPath(Path.Combine(baseFolder, folder));
        }

        private static Dictionary<string, T> NewDictionary<T>()
        {
            return new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
        }

        private static JsonSerializerOptions CreateJsonOptions()
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, WriteIndented = true };
            options.Converters.Add(new JsonStringEnumConverter());
            return options;
        }
    }
}
