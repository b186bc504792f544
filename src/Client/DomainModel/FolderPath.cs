using System.IO;

namespace Torritix.SupportAssist.Client.DomainModel
{
    /// <summary>
    /// Maps features, sub-agents and remediation logs to their folders under a given base folder.
    /// </summary>
    public static class FolderPath
    {
        /// <summary>
        /// Folder of a feature under the program data folder. The click-feed data folders are the
        /// ones the click-feed package is filled from; MicroSurveyPath holds the click-feed zips.
        /// </summary>
        public static string GetFolderPath(EFeaurePath feature, string programDataDir)
        {
            string folder = feature switch
            {
                EFeaurePath.DiagFilePath or EFeaurePath.DiagnosticPath => "Diagnostics",
                EFeaurePath.ClickFeedData or EFeaurePath.ClickFeedLogPath => Path.Combine("ClickFeedData", "ClickStream"),
                EFeaurePath.NavigationData or EFeaurePath.ClickFeedDriverLogPath => Path.Combine("ClickFeedData", "Driver"),
                EFeaurePath.ServiceData or EFeaurePath.ClickFeedMicroSurveyLogPath => Path.Combine("ClickFeedData", "Survey"),
                EFeaurePath.MicroSurveyPath => "ClickFeed",
                EFeaurePath.ToolKitPath => Path.Combine("Features", "ToolKit"),
                EFeaurePath.BdbLogs => "ESupport",
                EFeaurePath.SubAgentLogPath => "SubAgents",
                EFeaurePath.OsRecoveryLogPath => "OsRecovery",
                EFeaurePath.LogPath => "Logs",
                EFeaurePath.Clean => Path.Combine("Features", "CleanFiles"),
                EFeaurePath.Hardware => Path.Combine("Features", "Hardware"),
                EFeaurePath.Network => Path.Combine("Features", "Network"),
                EFeaurePath.Performance => Path.Combine("Features", "Performance"),
                EFeaurePath.AntiVirus => Path.Combine("Features", "AV"),
                _ => Path.Combine("Features", "DIY")
            };
            return Path.Combine(programDataDir, folder);
        }

        /// <summary>
        /// Folder of the toolkit's own logs under the program data folder.
        /// </summary>
        public static string GetToolKitLogs(string programDataDir)
        {
            return Path.Combine(programDataDir, "ToolKit", "Logs");
        }

        /// <summary>
        /// Log folder of a sub-agent under the given base folder.
        /// </summary>
        public static string GetSubAgentsPath(ESubAgentsPath subAgent, string basePath)
        {
            return Path.Combine(basePath, subAgent.ToString());
        }

        /// <summary>
        /// Log folder of a remediation component under the remediation folder.
        /// </summary>
        public static string GetSARemediationPath(ESaRemediationPath logKind, string saRemediationDir)
        {
            string folder = logKind switch
            {
                ESaRemediationPath.PluginLog => "Plugin",
                ESaRemediationPath.DeployerLog => "Deployer",
                _ => "Installer"
            };
            return Path.Combine(saRemediationDir, folder, "Logs");
        }
    }

    /// <summary>
    /// Values fixed for the life of the process.
    /// </summary>
    public static class ApplicationConstants
    {
        /// <summary>
        /// Id of this run of the agent.
        /// </summary>
        public static string SessionId { get; } = System.Guid.NewGuid().ToString();
    }
}
