/*
 * String constants naming upload categories as path-like values: client uploads under "SAA/" and
 * analytics uploads under "SAAnalytics/" for periodic, on-demand and remote-action cases, plus
 * categories for debug logs, client info, full system info, autofix and OOBE.
 */
namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    public static class FileUploadConstant
    {
        public const string ClickStreamFileUploadTypeLog = "SAAnalytics/Periodic";
        public const string ClickStreamFileUploadTypeAlert = "SAAnalytics/OnDemand";
        public const string FileUploadTypeLog = "SAA/Periodic";
        public const string FileUploadTypeAlert = "SAA/OnDemand";
        public const string DebugLogsType = "SAA/DebugLogs";
        /// <summary>
        /// Unlike the others, this is a plain key name rather than an upload category path.
        /// </summary>
        public const string ServiceTag = "Servicetag";

        public const string FileUploadTypeClientInfo = "ClientInfo/OnDemand";

        public const string FileUploadTypeRemoteAction = "SAA/RemoteAction";
        public const string ClickStreamFileUploadTypeRemoteAction = "SAAnalytics/RemoteAction";
        public const string FullSysInfoType = "SAA/FullSysInfo";
        public const string AutofixType = "SAA/AutoFix";
        public const string Oobe = "SAA/OOBE";
    }
}
