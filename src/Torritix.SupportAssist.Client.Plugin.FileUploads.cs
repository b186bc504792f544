namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    using System.Runtime.Serialization;
    using System.Text.Json.Serialization;

    [DataContract]
    public class ClientInfoResponse
    {
        [DataMember(Name = "Code")]
        [JsonPropertyName("Code")]
        public string? Code { get; set; }
        [DataMember(Name = "Message")]
        [JsonPropertyName("Message")]
        public string? Message { get; set; }
    }
}

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    using System;
    using Torritix.Client.Framework.Interfaces;
    using Torritix.SupportAssist.Client.AgentContracts;
    using Torritix.SupportAssist.Client.DomainModel;
    using Torritix.SupportAssist.Client.Logger;
    using Torritix.SupportAssist.Client.ServiceRegistry;
    using Torritix.SupportAssist.Client.SystemInformation;
    using Torritix.SupportAssist.Client.Utilities;
    using System.Runtime.Versioning;

    /// <summary>
    /// To decide the following.
    ///  1) To create directory structure that is required before the file upload
    ///  2) To mask the SWI inventory file if software inventory collection is disabled
    ///  3) Ability to do anonymous file upload
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class CommercialUploadHelper : IUploadHelper
    {
        private readonly IPluginResolver _pluginResolver;
        private readonly IAgent _agent;

        private readonly ILogger _logger = LogManager.GetLogger(typeof(CommercialUploadHelper));

        /// <summary>
        /// Constructor to instantiate all dependency objects.
        /// </summary>
        public CommercialUploadHelper(IPluginResolver pluginResolver, IAgent agent)
        {
            _pluginResolver = pluginResolver;
            _agent = agent;
        }

        /// <summary>
        /// Central data store instance
        /// </summary>
        public ICentralDataStore? CentralDataStore => _pluginResolver.GetInternalPlugin(_agent, typeof(ICentralDataStore)) as ICentralDataStore;

        /// <summary>
        /// Create the file structure needed for the commercial upload
        /// </summary>
        /// <param name="rootDir"></param>
        public void CreateClickFeedRootDirectoryStructure(string rootDir)
        {
            // Do nothing
        }

        /// <summary>
        /// Return commercial adapter auth token prefix
        /// </summary>
        /// <param name="isAnonymousUpload"></param>
        /// <returns></returns>
        public string GetAuthTokenPrefix(bool isAnonymousUpload) => "Bearer ";

        /// <summary>
        /// Mask PII and software inventory info in DDV summary file
        /// </summary>
        public void MaskDdvSummarySoftwareInventory(string destDDVSummaryFile, ICentralDataStore centralDataStore)
        {
            try
            {
                _logger.Info(">> MaskDdvSummarySoftwareInventory");
                var result = ParseDDVSummary(destDDVSummaryFile);
                if (result == null)
                {
                    _logger.Debug("Cannot parse DDV Summary file");
                    return;
                }
                // PII masking runs before software inventory masking, and both edit the same
                // parsed object, so one write at the end saves both changes.
                result = CheckAndMaskPiiInfo(centralDataStore, result);
                result = CheckAndMaskSoftwareInventory(centralDataStore, result);
                // The runtime type of the result is passed so that the serializer writes the same
                // schema type that was read.
                FileUtility.SerializerUTF8(result.GetType(), result, destDDVSummaryFile);
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so callers never see an exception. If the
                // failure comes before the write, the file stays unmasked on disk.
                _logger.Error("Error occured while masking DDV summary file :" + ex.Message);
            }
        }

        private XmlSchemaDefinition.Generated.DCSA_Summary_Log ParseDDVSummary(string destDDVSummaryFile)
        {
            // FileInfo.Length throws if the file does not exist. The catch in
            // MaskDdvSummarySoftwareInventory handles that case.
            var fileInfo = new System.IO.FileInfo(destDDVSummaryFile);
            // An empty file is reported as unparsable by returning null, and the caller checks for
            // that null and skips masking.
            if (fileInfo.Length <= 0)
            {
                _logger.Debug("No content in DDV Summary file");
                return null!;
            }
            else
            {
                return DdvSummaryInfo.ReadSupportAssistAgentSoftwareBundle(destDDVSummaryFile);
            }
        }

        private XmlSchemaDefinition.Generated.DCSA_Summary_Log CheckAndMaskPiiInfo(ICentralDataStore centralDataStore, XmlSchemaDefinition.Generated.DCSA_Summary_Log result)
        {
            // PII stays in the file when the SendPII preference cannot be parsed as a boolean or
            // is true. Masking only happens on an explicit "false", and only when Hardware_Info is
            // present, since every mask method reads Hardware_Info.
            if ((!bool.TryParse(centralDataStore.GetPreferenceValueAsync(EPreference.SendPII).GetAsyncResult(), out bool canSendPIIInfo) || canSendPIIInfo)
                || result.Hardware_Info == null)
            {
                return result;
            }
            _logger.Info("Masking PII info");
            result = MaskLanAdapterDetails(result);
            result = MaskWlanAdapterDetails(result);
            result = MaskHostName(result);
            result = MaskBTMModuleDetails(result);
            return result;
        }

        private static XmlSchemaDefinition.Generated.DCSA_Summary_Log MaskBTMModuleDetails(XmlSchemaDefinition.Generated.DCSA_Summary_Log result)
        {
            // A summary with no Bluetooth module list is returned unchanged. The LAN and WLAN
            // masks follow the same rule for their adapter lists.
            if (result.Hardware_Info.BTModule == null)
                return result;

            foreach (var item in result.Hardware_Info.BTModule)
            {
                // Empty or null identifiers are left as they are, so "TOKEN" appears only where a
                // real value was present.
                if (!string.IsNullOrEmpty(item.Address))
                {
                    item.Address = "TOKEN"; // No I18N
                }
                if (!string.IsNullOrEmpty(item.Name))
                {
                    item.Name = "TOKEN"; // No I18N
                }
            }
            return result;
        }

        private static XmlSchemaDefinition.Generated.DCSA_Summary_Log MaskHostName(XmlSchemaDefinition.Generated.DCSA_Summary_Log result)
        {
            if (!string.IsNullOrEmpty(result.Hardware_Info.Hostname))
            {
                result.Hardware_Info.Hostname = "TOKEN"; // No I18N
            }
            return result;
        }

        private static XmlSchemaDefinition.Generated.DCSA_Summary_Log MaskWlanAdapterDetails(XmlSchemaDefinition.Generated.DCSA_Summary_Log result)
        {
            if (result.Hardware_Info.WlanAdapter == null)
                return result;

            foreach (var item in result.Hardware_Info.WlanAdapter)
            {
                if (!string.IsNullOrEmpty(item.MAC))
                {
                    item.MAC = "TOKEN"; // No I18N
                }
            }
            return result;
        }

        private static XmlSchemaDefinition.Generated.DCSA_Summary_Log MaskLanAdapterDetails(XmlSchemaDefinition.Generated.DCSA_Summary_Log result)
        {
            if (result.Hardware_Info.LanAdapter == null)
                return result;

            foreach (var item in result.Hardware_Info.LanAdapter)
            {
                if (!string.IsNullOrEmpty(item.MAC))
                {
                    item.MAC = "TOKEN"; // No I18N
                }
            }
            return result;
        }

        private XmlSchemaDefinition.Generated.DCSA_Summary_Log CheckAndMaskSoftwareInventory(ICentralDataStore centralDataStore, XmlSchemaDefinition.Generated.DCSA_Summary_Log result)
        {
            // This is the reverse of the PII rule. A missing or unparsable
            // EnableSoftwareCollection value counts as disabled, so the software list is removed
            // unless the preference is an explicit "true".
            if (!bool.TryParse(centralDataStore.GetPreferenceValueAsync(EPreference.EnableSoftwareCollection).GetAsyncResult(), out bool collectSWInfo)
                || !collectSWInfo)
            {
                _logger.Info("Software collection disabled. Masking software info from DDV summary file.");
                // Setting the inventory to null drops the whole element from the serialized
                // summary, which hides more than blanking the fields would.
                result.Software_Inventory = null;
            }
            return result;
        }

        /// <summary>
        /// Anonymous file upload can be done either from commercial device or already registered consumer devices
        /// </summary>
        public bool CanDoAnonymousFileUpload(EUploadType uploadType)
        {
            // Only AptTelemetryLog uploads may go anonymously from this device type. Every other
            // upload type needs an authenticated upload.
            return uploadType.Equals(EUploadType.AptTelemetryLog);
        }
    }
}

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    using Torritix.SupportAssist.Client.AgentContracts;
    using Torritix.SupportAssist.Client.DomainModel;
    using Torritix.SupportAssist.Client.Utilities;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;

    /// <summary>
    /// To decide the following.
    ///  1) To create directory structure that is required before the file upload
    ///  2) To mask the SWI inventory file if software inventory collection is disabled
    ///  3) Ability to do anonymous file upload
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class ConsumerUploadHelper : IUploadHelper
    {
        /// <summary>
        /// Consumer devices can do anonymous uploads
        /// for all file upload types
        /// </summary>
        /// <param name="uploadType"></param>
        /// <returns></returns>
        public bool CanDoAnonymousFileUpload(EUploadType uploadType) => true;

        /// <summary>
        /// Create click feed directory structure.
        /// </summary>
        /// <param name="rootDir"></param>
        public void CreateClickFeedRootDirectoryStructure(string rootDir)
        {
            // The Survey folder is created under the given root before any upload. The device type
            // with the "Bearer " prefix creates no folders.
            DirectoryUtility.CreateDirectory(Path.Combine(rootDir, "Survey"));
        }

        /// <summary>
        /// Return auth token prefix based on the device type and upload type
        /// </summary>
        /// <param name="isAnonymousUpload"></param>
        /// <returns></returns>
        public string GetAuthTokenPrefix(bool isAnonymousUpload)
        {
            if (isAnonymousUpload)
            {
                // Anonymous uploads use the "API-" prefix and authenticated ones use "IDM-".
                // Unlike the "Bearer " prefix, neither has a trailing space.
                return "API-";
            }
            return "IDM-";
        }

        /// <summary>
        /// No masking needed, for consumer devices software inventory will be anonymous.
        /// </summary>
        public void MaskDdvSummarySoftwareInventory(string destDDVSummaryFile, ICentralDataStore centralDataStore)
        {
        }
    }
}
