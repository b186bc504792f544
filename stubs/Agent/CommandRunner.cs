// Stand-in of the agent service's callers (its UI and other plugins) that call the FileUpload
// plugin's methods, driven by typed commands; a stand-in, not the real agent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Plugin.FileUploads.DataStore;

namespace Agent
{
    /// <summary>
    /// Runs one command line against the started plugin and prints its result as indented JSON.
    /// </summary>
    public class CommandRunner
    {
        /// <summary>
        /// The commands with their arguments and what they call.
        /// </summary>
        public static readonly IReadOnlyList<(string Usage, string Description)> Commands = new List<(string, string)>
        {
            ("collection <EUploadType>", "UploadCollectionsAsync (Regular, Optimization, SwitchboardDDV, User, Periodic, ...)"),
            ("periodic-collection", "UploadPeriodicCollectionAsync"),
            ("user-collection <path> [<path>...]", "UploadUserCollectionAsync"),
            ("clickfeed <EUploadType>", "UploadClickFeedAsync"),
            ("periodic-clickfeed", "UploadPeriodicClickFeedAsync"),
            ("oobe", "UploadOobeCollectionsAsync"),
            ("debug-logs <Type[@FolderName][=path;path...]>... [registration-failure] [siteconfig-failure]", "UploadDebugLogsAsync"),
            ("tpm-logs", "UploadTpmFailureDebugLogsAsync"),
            ("alert <batchId|-> <EEventSource> [<diagFileName>|-] [archive]", "UploadAlertFilesAsync"),
            ("fullsysinfo <path> [patch]", "UploadFullSysInfoAsync"),
            ("dpp-clientinfo", "UploadDPPAntiVirusClientInfoAsync"),
            ("addon-info <name>=<version>...", "UploadAddOnInfoAsync"),
            ("heartbeat [true|false]", "ProcessHeartBeatAsync (default true)"),
            ("fire <event>", "raise the agent event now (PeriodicRegularUpload, PeriodicClickFeedUpload, SendHeartBeat, UploadFailedCollections)"),
            ("records", "the plugin's upload records (FileUploadDataStore.db)"),
            ("settings", "the state's AppSettings and CheckSums"),
            ("set <AppSettingName> <value>", "change an app setting"),
            ("state <Field.Path> <json>", "change a field of the state, such as DeviceDetails.InstallID \"\" or AutoUpgradeAllowed true"),
            ("help", "this list"),
            ("quit", "stop the agent")
        };

        private readonly StandInAgent _agent;
        private readonly IFileUpload _fileUpload;
        private readonly TextWriter _output;

        /// <summary>
        /// Creates the runner for the agent and its started plugin, printing to the given writer.
        /// </summary>
        public CommandRunner(StandInAgent agent, IFileUpload fileUpload, TextWriter output)
        {
            _agent = agent;
            _fileUpload = fileUpload;
            _output = output;
        }

        /// <summary>
        /// Runs one command line; blank lines and lines starting with '#' are skipped. Returns false
        /// for quit. A bad command prints a one-line error.
        /// </summary>
        public async Task<bool> ExecuteAsync(string line)
        {
            List<string> words = (line ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (words.Count == 0 || words[0].StartsWith('#'))
            {
                return true;
            }
            string command = words[0].ToLowerInvariant();
            List<string> args = words.Skip(1).ToList();
            if (command == "quit")
            {
                return false;
            }
            try
            {
                if (!await RunAsync(command, args))
                {
                    string usage = Commands.Select(c => c.Usage).FirstOrDefault(u => u.Split(' ')[0] == command);
                    _output.WriteLine(usage == null ? $"error: unknown command '{words[0]}' (type help)" : $"error: usage: {usage}");
                }
            }
            catch (Exception ex)
            {
                _output.WriteLine($"error: {command} failed: {ex.Message}");
            }
            return true;
        }

        /// <summary>
        /// Runs the command; false when the command or its arguments are not understood.
        /// </summary>
        private async Task<bool> RunAsync(string command, List<string> args)
        {
            switch (command)
            {
                case "collection" when args.Count == 1 && TryParse(args[0], out EUploadType collectionType):
                    Print(await _fileUpload.UploadCollectionsAsync(collectionType));
                    return true;
                case "periodic-collection" when args.Count == 0:
                    Print(await _fileUpload.UploadPeriodicCollectionAsync());
                    return true;
                case "user-collection" when args.Count > 0:
                    Print(await _fileUpload.UploadUserCollectionAsync(args));
                    return true;
                case "clickfeed" when args.Count == 1 && TryParse(args[0], out EUploadType clickFeedType):
                    Print(await _fileUpload.UploadClickFeedAsync(clickFeedType));
                    return true;
                case "periodic-clickfeed" when args.Count == 0:
                    Print(await _fileUpload.UploadPeriodicClickFeedAsync());
                    return true;
                case "oobe" when args.Count == 0:
                    Print(await _fileUpload.UploadOobeCollectionsAsync());
                    return true;
                case "debug-logs":
                    List<DebugLogsRequest> requests = ParseDebugLogs(args);
                    if (requests == null)
                    {
                        return false;
                    }
                    Print(await _fileUpload.UploadDebugLogsAsync(requests));
                    return true;
                case "tpm-logs" when args.Count == 0:
                    await _fileUpload.UploadTpmFailureDebugLogsAsync();
                    Print(true);
                    return true;
                case "alert":
                    return await AlertAsync(args);
                case "fullsysinfo" when args.Count == 1 || (args.Count == 2 && args[1] == "patch"):
                    Print(await _fileUpload.UploadFullSysInfoAsync(args[0], args.Count == 2));
                    return true;
                case "dpp-clientinfo" when args.Count == 0:
                    Print(await _fileUpload.UploadDPPAntiVirusClientInfoAsync());
                    return true;
                case "addon-info" when args.Count > 0 && args.All(a => a.IndexOf('=') > 0):
                    var addOns = args.Select(a => new AddOnDetails { Name = a.Substring(0, a.IndexOf('=')), Version = a.Substring(a.IndexOf('=') + 1) }).ToList();
                    Print(await _fileUpload.UploadAddOnInfoAsync(addOns));
                    return true;
                case "heartbeat" when args.Count == 0 || (args.Count == 1 && bool.TryParse(args[0], out _)):
                    Print(await _fileUpload.ProcessHeartBeatAsync(args.Count == 0 || bool.Parse(args[0])));
                    return true;
                case "fire" when args.Count == 1:
                    _agent.RaiseEvent(args[0]);
                    Print(true);
                    return true;
                case "records" when args.Count == 0:
                    Print(new FileUploadDataAccess().GetFileUploadDetails());
                    return true;
                case "settings" when args.Count == 0:
                    Print(new { _agent.State.AppSettings, _agent.State.CheckSums });
                    return true;
                case "set" when args.Count >= 2 && TryParse(args[0], out EAppSetting setting):
                    await _agent.CentralDataStore.SaveAppSettingValueAsync(setting, string.Join(" ", args.Skip(1)));
                    Print(true);
                    return true;
                case "state" when args.Count >= 2:
                    _agent.State = _agent.State.With(args[0], string.Join(" ", args.Skip(1)));
                    Print(true);
                    return true;
                case "help" when args.Count == 0:
                    foreach (var (usage, description) in Commands)
                    {
                        _output.WriteLine($"  {usage}  -- {description}");
                    }
                    return true;
                default:
                    return false;
            }
        }

        private async Task<bool> AlertAsync(List<string> args)
        {
            bool isArchive = args.Count > 2 && args[^1] == "archive";
            if (isArchive)
            {
                args = args.Take(args.Count - 1).ToList();
            }
            if (args.Count < 2 || args.Count > 3 || !TryParse(args[1], out EEventSource source))
            {
                return false;
            }
            string batchId = args[0] == "-" ? string.Empty : args[0];
            string diagFileName = args.Count == 3 && args[2] != "-" ? args[2] : string.Empty;
            Print(await _fileUpload.UploadAlertFilesAsync(batchId, source, diagFileName, isArchive));
            return true;
        }

        /// <summary>
        /// One request per item <c>Type[@FolderName][=path;path...]</c>; the flags
        /// registration-failure and siteconfig-failure mark the first request. Null when an item
        /// is not understood or no type is given.
        /// </summary>
        private static List<DebugLogsRequest> ParseDebugLogs(List<string> args)
        {
            var requests = new List<DebugLogsRequest>();
            bool registrationFailure = false;
            bool siteConfigFailure = false;
            foreach (string item in args)
            {
                if (item == "registration-failure")
                {
                    registrationFailure = true;
                    continue;
                }
                if (item == "siteconfig-failure")
                {
                    siteConfigFailure = true;
                    continue;
                }
                string[] typeAndPaths = item.Split('=', 2);
                string[] typeAndFolder = typeAndPaths[0].Split('@', 2);
                if (!TryParse(typeAndFolder[0], out EDebugLogType type))
                {
                    return null;
                }
                requests.Add(new DebugLogsRequest
                {
                    DebugLogType = type,
                    FolderName = typeAndFolder.Length == 2 ? typeAndFolder[1] : null,
                    LogFilePath = typeAndPaths.Length == 2 ? typeAndPaths[1].Split(';', StringSplitOptions.RemoveEmptyEntries).ToList() : new List<string>()
                });
            }
            if (requests.Count == 0)
            {
                return null;
            }
            requests[0].IsRegistrationFailure = registrationFailure;
            requests[0].IsSiteConfigCallFailed = siteConfigFailure;
            return requests;
        }

        private static bool TryParse<T>(string text, out T value) where T : struct, Enum
        {
            return Enum.TryParse(text, true, out value) && Enum.IsDefined(value) && !text.All(char.IsDigit);
        }

        private void Print(object result)
        {
            _output.WriteLine(JsonSerializer.Serialize(result, AgentState.JsonOptions));
        }
    }
}
