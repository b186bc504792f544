namespace Torritix.SupportAssist.Client.Utilities.KeyCodeConverters
{
    /// <summary>
    /// Converter of the client's key codes.
    /// </summary>
    public interface IKeyCodeConverter
    {
    }

    /// <summary>
    /// Converter of the client's key codes.
    /// </summary>
    public class KeyCodeConverter : IKeyCodeConverter
    {
    }

    /// <summary>
    /// Access keys of the backend services for each environment, and the key of the protected
    /// endpoint settings. The values are this build's own keys for the services it is pointed at.
    /// </summary>
    public sealed class TorritixServerAccessProvider
    {
        private TorritixServerAccessProvider()
        {
        }

        /// <summary>The one instance.</summary>
        public static TorritixServerAccessProvider Instance { get; } = new TorritixServerAccessProvider();

        /// <summary>Key that decrypts the endpoint settings.</summary>
        public static string AccessProviderKey { get; } = "fileupload-endpoints-2026";

        /// <summary>Click stream upload key, UAT.</summary>
        public string UATAzureClickStreamFileUploadAccessCard { get; } = "uat-clickstream-key";

        /// <summary>Click stream upload key, PROD.</summary>
        public string PRODAzureClickStreamFileUploadAccessCard { get; } = "prod-clickstream-key";

        /// <summary>Click stream upload key, SIT.</summary>
        public string SITAzureClickStreamFileUploadAccessCard { get; } = "sit-clickstream-key";

        /// <summary>Debug log upload key, UAT.</summary>
        public string UATDebugLogFileUploadAccessCard { get; } = "uat-debuglog-key";

        /// <summary>Debug log upload key, PROD.</summary>
        public string PRODDebugLogFileUploadAccessCard { get; } = "prod-debuglog-key";

        /// <summary>Full system info upload key, UAT.</summary>
        public string UATFullSysInfoFileUploadAccessCard { get; } = "uat-fullsysinfo-key";

        /// <summary>Full system info upload key, PROD.</summary>
        public string PRODFullSysInfoFileUploadAccessCard { get; } = "prod-fullsysinfo-key";

        /// <summary>Optimization upload key, UAT.</summary>
        public string UATAzureAutoFixFileUploadAccessCard { get; } = "uat-autofix-key";

        /// <summary>Optimization upload key, PROD.</summary>
        public string PRODAzureAutoFixFileUploadAccessCard { get; } = "prod-autofix-key";

        /// <summary>Optimization upload key, SIT.</summary>
        public string SITAzureAutoFixFileUploadAccessCard { get; } = "sit-autofix-key";

        /// <summary>OOBE upload key, UAT.</summary>
        public string UATAzureOobeFileUploadAccessCard { get; } = "uat-oobe-key";

        /// <summary>OOBE upload key, PROD.</summary>
        public string PRODAzureOobeFileUploadAccessCard { get; } = "prod-oobe-key";

        /// <summary>OOBE upload key, SIT.</summary>
        public string SITAzureOobeFileUploadAccessCard { get; } = "sit-oobe-key";

        /// <summary>Collection upload key, UAT.</summary>
        public string UATAzureFileUploadAccessCard { get; } = "uat-collection-key";

        /// <summary>Collection upload key, PROD.</summary>
        public string PRODAzureFileUploadAccessCard { get; } = "prod-collection-key";

        /// <summary>Collection upload key, SIT.</summary>
        public string SITAzureFileUploadAccessCard { get; } = "sit-collection-key";

        /// <summary>Client info key, UAT.</summary>
        public string UATDPPAntiVirusClientInfoAccessCard { get; } = "uat-clientinfo-key";

        /// <summary>Client info key, PROD.</summary>
        public string PRODDPPAntiVirusClientInfoAccessCard { get; } = "prod-clientinfo-key";

        /// <summary>Client info key, SIT.</summary>
        public string SITDPPAntiVirusClientInfoAccessCard { get; } = "sit-clientinfo-key";

        /// <summary>Heartbeat tokens, UAT.</summary>
        public string[] UATHeartBeatAccessCard { get; } = { "uat-hb-token-1", "uat-hb-token-2", "uat-hb-token-3" };

        /// <summary>Heartbeat tokens, PROD.</summary>
        public string[] PRODHeartBeatAccessCard { get; } = { "prod-hb-token-1", "prod-hb-token-2", "prod-hb-token-3" };

        /// <summary>Heartbeat tokens, SIT.</summary>
        public string[] SITHeartBeatAccessCard { get; } = { "sit-hb-token-1", "sit-hb-token-2" };

        /// <summary>Heartbeat API keys, UAT.</summary>
        public string[] UATHeartBeatEApiKey { get; } = { "uat-hb-apikey-1", "uat-hb-apikey-2", "uat-hb-apikey-3" };

        /// <summary>Heartbeat API keys, PROD.</summary>
        public string[] PRODHeartBeatEApiKey { get; } = { "prod-hb-apikey-1", "prod-hb-apikey-2", "prod-hb-apikey-3" };

        /// <summary>Heartbeat API keys, SIT.</summary>
        public string[] SITHeartBeatEApiKey { get; } = { "sit-hb-apikey-1", "sit-hb-apikey-2" };
    }
}
