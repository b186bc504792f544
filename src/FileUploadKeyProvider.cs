/*
 * Maps an environment name to the access card for each kind of upload, and supplies the REST
 * client key and the heartbeat keys, all read from TorritixServerAccessProvider.Instance. Each
 * environment-based method parses the string with EnumUtility<EEnvironmentType>.Parse and switches
 * on the result: UAT and PROD have explicit cases, and the default branch serves every other
 * parsed value. The two heartbeat methods pick one array entry at random on each call instead of
 * returning a fixed value. The class holds no state, and FileUploadDependencyResolver registers it
 * as the IFileUploadKeyProvider singleton.
 */
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Utilities;
using Torritix.SupportAssist.Client.Utilities.KeyCodeConverters;
using System.Security.Cryptography;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    /// <summary>
    /// Provides key for identifying the file upload type using the environment type
    /// </summary>
    public class FileUploadKeyProvider : IFileUploadKeyProvider
    {
        /// <summary>
        /// Provides the key for sending clickstream files
        /// </summary>
        public string GetGeneratedKeyClickfeed(string environmentType)
        {
            // Nothing is cached: each call parses the name again and reads the matching property
            // from the provider instance.
            EEnvironmentType environment = EnumUtility<EEnvironmentType>.Parse(environmentType);
            switch (environment)
            {
                case EEnvironmentType.UAT:
                    return TorritixServerAccessProvider.Instance.UATAzureClickStreamFileUploadAccessCard;

                case EEnvironmentType.PROD:
                    return TorritixServerAccessProvider.Instance.PRODAzureClickStreamFileUploadAccessCard;

                // Any parsed value other than UAT and PROD reaches this branch, not only SIT, so
                // every such value receives the SIT click-stream card.
                default: //EEnvironmentType.SIT
                    return TorritixServerAccessProvider.Instance.SITAzureClickStreamFileUploadAccessCard;
            }
        }

        /// <summary>
        /// Provides the key for sending debuglog file
        /// </summary>
        /// <returns></returns>
        public string GetGeneratedKeyDebugLog(string environmentType)
        {
            EEnvironmentType environment = EnumUtility<EEnvironmentType>.Parse(environmentType);
            switch (environment)
            {
                case EEnvironmentType.UAT:
                    return TorritixServerAccessProvider.Instance.UATDebugLogFileUploadAccessCard;
                case EEnvironmentType.PROD:
                    return TorritixServerAccessProvider.Instance.PRODDebugLogFileUploadAccessCard;
                // Unlike the click-stream key, SIT and any other value that is neither UAT nor
                // PROD get string.Empty here rather than a card, so callers receive an empty key
                // for debug log uploads outside UAT and PROD.
                default: //EEnvironmentType.SIT
                    return string.Empty;
            }
        }

        /// <summary>
        ///  Provides the key for sending full system info file
        /// </summary>
        /// <returns></returns>
        public string GetGeneratedKeyFullSysInfo(string environmentType)
        {
            EEnvironmentType environment = EnumUtility<EEnvironmentType>.Parse(environmentType);
            switch (environment)
            {
                case EEnvironmentType.UAT:
                    return TorritixServerAccessProvider.Instance.UATFullSysInfoFileUploadAccessCard;

                case EEnvironmentType.PROD:
                    return TorritixServerAccessProvider.Instance.PRODFullSysInfoFileUploadAccessCard;

                // Same rule as the debug log key: outside UAT and PROD the full system info key is
                // string.Empty.
                default: //EEnvironmentType.SIT
                    return string.Empty;
            }
        }

        /// <summary>
        ///  Provides the key for sending autofix 
        /// </summary>
        /// <returns></returns>
        public string GetGeneratedKeyAutoFix(string environmentType)
        {
            // Auto-fix keys follow the click-stream pattern, with the SIT card as the fallback for
            // every value that is neither UAT nor PROD.
            EEnvironmentType environment = EnumUtility<EEnvironmentType>.Parse(environmentType);
            switch (environment)
            {
                case EEnvironmentType.UAT:
                    return TorritixServerAccessProvider.Instance.UATAzureAutoFixFileUploadAccessCard;

                case EEnvironmentType.PROD:
                    return TorritixServerAccessProvider.Instance.PRODAzureAutoFixFileUploadAccessCard;
                default: //EEnvironmentType.SIT
                    return TorritixServerAccessProvider.Instance.SITAzureAutoFixFileUploadAccessCard;
            }
        }

        /// <summary>
        /// Provides the key for sending oobe file
        /// </summary>
        /// <returns></returns>
        public string GetGeneratedKeyOobe(string environmentType)
        {
            // OOBE keys also fall back to the SIT card.
            EEnvironmentType environment = EnumUtility<EEnvironmentType>.Parse(environmentType);
            switch (environment)
            {
                case EEnvironmentType.UAT:
                    return TorritixServerAccessProvider.Instance.UATAzureOobeFileUploadAccessCard;

                case EEnvironmentType.PROD:
                    return TorritixServerAccessProvider.Instance.PRODAzureOobeFileUploadAccessCard;

                default: //EEnvironmentType.SIT
                    return TorritixServerAccessProvider.Instance.SITAzureOobeFileUploadAccessCard;
            }
        }

        /// <summary>
        /// Provides the key for sending collection file
        /// </summary>
        /// <returns></returns>
        public string GetGeneratedKeyCollection(string environmentType)
        {
            // Collection uploads use the cards whose names carry no upload type, again with SIT as
            // the fallback.
            EEnvironmentType environment = EnumUtility<EEnvironmentType>.Parse(environmentType);

            switch (environment)
            {
                case EEnvironmentType.UAT:
                    return TorritixServerAccessProvider.Instance.UATAzureFileUploadAccessCard;

                case EEnvironmentType.PROD:
                    return TorritixServerAccessProvider.Instance.PRODAzureFileUploadAccessCard;

                default: //EEnvironmentType.SIT
                    return TorritixServerAccessProvider.Instance.SITAzureFileUploadAccessCard;
            }
        }

        /// <summary>
        /// Provides the key for RestClient initialization
        /// </summary>
        /// <returns></returns>
        public string GetRestClientKey()
        {
            // Takes no environment: the same static AccessProviderKey is returned whichever
            // environment is in use, and it is read from the type rather than from Instance.
            return TorritixServerAccessProvider.AccessProviderKey;
        }

        /// <summary>
        /// Provides the key for sending ClientInfo file
        /// </summary>
        /// <returns></returns>
        public string GetClientInfoServiceProviderKey(string environmentType)
        {
            // Client info uploads use the DPPAntiVirusClientInfo cards, with the SIT card as the
            // fallback for unmatched values.
            EEnvironmentType environment = EnumUtility<EEnvironmentType>.Parse(environmentType);

            switch (environment)
            {
                case EEnvironmentType.UAT:
                    return TorritixServerAccessProvider.Instance.UATDPPAntiVirusClientInfoAccessCard;

                case EEnvironmentType.PROD:
                    return TorritixServerAccessProvider.Instance.PRODDPPAntiVirusClientInfoAccessCard;

                default: //EEnvironmentType.SIT
                    return TorritixServerAccessProvider.Instance.SITDPPAntiVirusClientInfoAccessCard;
            }
        }

        /// <summary>
        /// Provides the key for sending Heartbeat key
        /// </summary>
        /// <returns></returns>
        public string GetGeneratedHBKey(string environmentType)
        {
            // Each call draws a fresh index with RandomNumberGenerator, so repeated calls can
            // return different cards from the same environment's array; with four entries the
            // index is 0, 1, 2 or 3. An empty array makes GetInt32 throw ArgumentException,
            // because both bounds would be 0.
            EEnvironmentType environment = EnumUtility<EEnvironmentType>.Parse(environmentType);
            switch (environment)
            {
                case EEnvironmentType.UAT:
                    // GetInt32's upper bound is exclusive, so every entry of the array can be
                    // chosen.
                    int uatIndex = RandomNumberGenerator.GetInt32(0, TorritixServerAccessProvider.Instance.UATHeartBeatAccessCard.Length);
                    return TorritixServerAccessProvider.Instance.UATHeartBeatAccessCard[uatIndex];

                case EEnvironmentType.PROD:
                    int prodIndex = RandomNumberGenerator.GetInt32(0, TorritixServerAccessProvider.Instance.PRODHeartBeatAccessCard.Length);
                    return TorritixServerAccessProvider.Instance.PRODHeartBeatAccessCard[prodIndex];

                default: //EEnvironmentType.SIT
                    // Values that are neither UAT nor PROD draw from the SIT heartbeat array.
                    int sitIndex = RandomNumberGenerator.GetInt32(0, TorritixServerAccessProvider.Instance.SITHeartBeatAccessCard.Length);
                    return TorritixServerAccessProvider.Instance.SITHeartBeatAccessCard[sitIndex];
            }
        }

        /// <summary>
        /// Provides ETorritix API Key For Heart Beat Webservice
        /// </summary>
        /// <param name="environmentType"></param>
        /// <returns></returns>
        public string GetHeartBeatETorritixApiKey(string environmentType)
        {
            // Works like GetGeneratedHBKey but draws from the EApiKey arrays. The card and the API
            // key are drawn independently, so keys fetched through the two methods may come from
            // different positions in their arrays.
            EEnvironmentType environment = EnumUtility<EEnvironmentType>.Parse(environmentType);
            switch (environment)
            {
                case EEnvironmentType.UAT:
                    // The upper bound is the array length, so every key can be chosen, the last
                    // one included.
                    int uatIndex = RandomNumberGenerator.GetInt32(0, TorritixServerAccessProvider.Instance.UATHeartBeatEApiKey.Length);
                    return TorritixServerAccessProvider.Instance.UATHeartBeatEApiKey[uatIndex];

                case EEnvironmentType.PROD:
                    int prodIndex = RandomNumberGenerator.GetInt32(0, TorritixServerAccessProvider.Instance.PRODHeartBeatEApiKey.Length);
                    return TorritixServerAccessProvider.Instance.PRODHeartBeatEApiKey[prodIndex];

                default: //EEnvironmentType.SIT
                    int sitIndex = RandomNumberGenerator.GetInt32(0, TorritixServerAccessProvider.Instance.SITHeartBeatEApiKey.Length);
                    return TorritixServerAccessProvider.Instance.SITHeartBeatEApiKey[sitIndex];
            }
        }
    }
}
