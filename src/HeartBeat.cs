/*
 * Sends a periodic heartbeat for the device to a backend service and acts on the reply.
 * UploadHeartBeatAsync(bool) reads device details and the last heartbeat time from the central
 * data store, checks whether a heartbeat is due and whether the renewable-period policy allows
 * one, and refreshes registration. It then gathers alerts, scan history and crash counts into an
 * HBRequestDetails, builds a dynamic JSON payload from that plus the newest summary XML file, and
 * posts it. A successful reply may carry a checksum catalog; a checksum that differs from the
 * stored one leads to an auto-update check and possibly an upgrade launch.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.AutoUpdateUtilities;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.Plugin.FileUploads;
using Torritix.SupportAssist.Client.RestFramework;
using Torritix.SupportAssist.Client.SecurityHelper;
using Torritix.SupportAssist.Client.ServiceRegistry;
using Torritix.SupportAssist.Client.SystemInformation;
using Torritix.SupportAssist.Client.Utilities;
using Torritix.SupportAssist.Client.Utilities.Contracts;
using Torritix.SupportAssist.Client.Utilities.KeyCodeConverters;
using DMSA = Torritix.SupportAssist.Client.XmlSchemaDefinition.Generated;
using Extention = Torritix.SupportAssist.Client.Utilities.Extension;
using ExUtility = Torritix.SupportAssist.Client.Utilities.ExtensionUtility;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    /// <summary>
    /// Heartbeat uploader for one agent; its services are resolved once in the constructor, while
    /// the central data store, policy, registration and shared plugins are looked up again on each
    /// property access.
    /// </summary>
    public class HeartBeat : IHeartBeat
    {
        private readonly ILogger _logger = LogManager.GetLogger(typeof(HeartBeat));
        private readonly IAgent _agent;
        private readonly IRestClient _restClient;
        private readonly IServiceWindowLauncher _serviceWindowLauncher;
        private readonly IAutoUpdate _autoUpdate;
        private readonly IRegistryUtility _registryUtility;
        private readonly IPluginResolver _pluginResolver;
        private readonly IFileUploadKeyProvider _fileUploadKeyProvider;
        private readonly ICertificateUtility _certificateUtility;

        /// <summary>
        /// Decrypted base address of the heartbeat service; the install ID and "/info" are appended
        /// to it directly, with no separator added in between.
        /// </summary>
        private readonly String _url;
        /// <summary>
        /// Set by UploadHeartBeatAsync and again by CreateJsonHeartBeat; the payload helpers
        /// (CreateAlert, AlertDetails, CreateBasicMetaMessages, AntivirusAndMalwareInfo) read this
        /// field rather than taking the request as a parameter.
        /// </summary>
        private HBRequestDetails hbRequestDetails { get; set; }

        /// <summary>
        /// The reference never changes, but CreateJsonHeartBeat clears and refills its contents on
        /// each build; its MetaData and Information members are nested ExpandoObjects, which
        /// JsonSerializer writes as nested JSON objects.
        /// </summary>
        private readonly dynamic Message;
        /// <summary>
        /// Text fragments collected while the payload is built and joined with "; " into
        /// MetaData.Description.
        /// </summary>
        private readonly List<string> Description = new List<string>();
        private DMSA.DCSA_Summary_Log ddvSummaryInfo;

        /// <summary>
        /// Overall status written to MetaData.Status; several helpers assign it in turn, so the
        /// last assignment in CreateJsonHeartBeat's step order wins.
        /// </summary>
        private string Status;
        /// <summary>
        /// Counts alerts with the fixed BSOD trap identifier in the current build; reset to 0 at
        /// the start of each build.
        /// </summary>
        private int bsodCount;
        /// <summary>
        /// Set by DeriveAlert when an alert's commodity is SSD, HardDrive, Battery or Memory;
        /// AlertDetails uses it to choose between error and warning outcomes.
        /// </summary>
        private bool HasCriticalAlert { get; set; }
        /// <summary>
        /// Latched true by CreateAlert once any alert's AutoCaseType equals "ENABLED", ignoring
        /// case; it stays true for the rest of that build.
        /// </summary>
        private bool IsEnabled { get; set; }

        public HeartBeat(IAgent agent)
        {
            _agent = agent;
            // MetaData is created up front because CreateJsonHeartBeat writes into
            // Message.MetaData, and it recreates the member after clearing the message.
            Message = new ExpandoObject();
            Message.MetaData = new ExpandoObject();

            // Registers this agent with the file-upload dependency resolver and receives the
            // provider from which every service below is taken.
            var serviceProvider = FileUploadDependencyResolver.GetInstance().Register(_agent);
            serviceProvider.GetService<IKeyCodeConverter>();
            _autoUpdate = serviceProvider.GetService<IAutoUpdate>();
            _serviceWindowLauncher = serviceProvider.GetService<IServiceWindowLauncher>();
            _registryUtility = serviceProvider.GetService<IRegistryUtility>();
            _pluginResolver = serviceProvider.GetService<IPluginResolver>();
            _restClient = serviceProvider.GetService<IRestClient>();
            _fileUploadKeyProvider = serviceProvider.GetService<IFileUploadKeyProvider>();
            _certificateUtility = serviceProvider.GetService<ICertificateUtility>();

            var encryptionDecryption = serviceProvider.GetService<IEncryptionDecryption>();
            // Takes the first registered configuration root; if there is none, the
            // null-conditional lookup passes null to DecryptString.
            var configuration = serviceProvider.GetServices<IConfigurationRoot>().FirstOrDefault();

            // The service address is stored encrypted in configuration under "HeartBeatServerUrl"
            // and is decrypted with the REST client key from the key provider.
            _url = encryptionDecryption.DecryptString(configuration?["HeartBeatServerUrl"], _fileUploadKeyProvider.GetRestClientKey());
        }

        /// <summary>
        /// CentralDataStore instance to access data in Central data store
        /// </summary>
        public ICentralDataStore CentralDataStore
        {
            get
            {
                // The resolver is asked on every access; the "as" cast yields null if the returned
                // plugin does not implement the requested interface.
                return _pluginResolver.GetInternalPlugin(_agent, typeof(ICentralDataStore)) as ICentralDataStore;
            }
        }

        /// <summary>
        /// PolicyManager instance to check feature states and control logic
        /// </summary>
        public IPolicyManager PolicyProcessor
        {
            get
            {
                return _pluginResolver.GetInternalPlugin(_agent, typeof(IPolicyManager)) as IPolicyManager;
            }
        }

        /// <summary>
        /// RegistrationManager instance to register the device
        /// </summary>
        public IRegistrationManager Registration
        {
            get
            {
                return _pluginResolver.GetInternalPlugin(_agent, typeof(IRegistrationManager)) as IRegistrationManager;
            }
        }

        /// <summary>
        /// SharedPlugin instance to check whether auto upgrade is allowed
        /// </summary>
        public ISharedPlugin SharedPlugin
        {
            get
            {
                return _pluginResolver.GetInternalPlugin(_agent, typeof(ISharedPlugin)) as ISharedPlugin;
            }
        }

        /// <summary>
        /// Send a Heart Beat when the configured periodicity has elapsed since the last Heart Beat
        /// </summary>
        public async Task<bool> UploadHeartBeatAsync(bool uploadSetting)
        {
            // Declared before the try block so the catch can clear the fields of a response that
            // was already produced.
            HBResponseDetails hbResponseDetails = null;
            try
            {
                DeviceDetails deviceDetails = await CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false);
                // InstallID is required because it forms part of the upload URI and the payload,
                // so without it the run stops with false.
                if (deviceDetails is null || string.IsNullOrEmpty(deviceDetails?.InstallID))
                {
                    _logger.Error("Not processing Heart Beat as Device Details not found or InstallID is null unable to send Heart Beat");
                    return false;
                }

                // The stored value is a Unix timestamp held as a string; it is empty before the
                // first heartbeat, which makes CheckPeriodicity report a heartbeat as due.
                string lastHBScan = CentralDataStore.GetAppSettingsValueAsync(EAppSetting.HeartBeatLastScanUnixTime).ConfigureAwait(false).GetAwaiter().GetResult();

                // When no heartbeat is due the block is skipped and the method still returns true.
                if (CheckPeriodicity(lastHBScan, deviceDetails.FirstBootDate))
                {
                    _logger.Info("Processing of HeartBeat started");
                    InstallDetails installDetails = await CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false);

                    // The newest summary XML is read here and passed on to the payload builder; it
                    // is null when the directory or matching files are missing.
                    DMSA.DCSA_Summary_Log ddvSummaryDetails = DdvSummaryDetails(installDetails.ProgramDataDDVDir);

                    // This is one of only two paths that return false; the other is missing device
                    // details.
                    if (!RenewablePeriodControlLogicCheck(lastHBScan, deviceDetails))
                        return false;

                    // The registration result becomes MetaData.Registered; a registration error
                    // gives false here rather than an exception.
                    bool isRegistered = UpdateRegistrationDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                    // CreateHbRequestAsync also stores the current time as the last heartbeat
                    // time, before anything is posted.
                    hbRequestDetails = await CreateHbRequestAsync(deviceDetails, isRegistered, uploadSetting);

                    // May return null when domain validation fails; CheckApiResponseAsync accepts
                    // a null response.
                    hbResponseDetails = await UploadHeartBeatAsync(hbRequestDetails, ddvSummaryDetails);

                    // Processes any checksum catalog in the reply, which can start an auto-update
                    // before the method returns.
                    hbResponseDetails = CheckApiResponseAsync(hbResponseDetails).ConfigureAwait(false).GetAwaiter().GetResult();

                }
            }
            catch (Exception ex)
            {
                if (hbResponseDetails != null)
                {
                    hbResponseDetails.CallWarranty = false;
                    hbResponseDetails.Status = false;
                    hbResponseDetails.CheckSumHBResponse = null;
                }
                // Records the current time as the last heartbeat time even on failure, so
                // CheckPeriodicity measures the next interval from this failed run.
                CentralDataStore.SaveAppSettingValueAsync(EAppSetting.HeartBeatLastScanUnixTime, Extention.ToUnixTimeStamp(DateTime.Now).ToString());
                _logger.Error("Error while sending HeartBeat: " + ex.Message);
            }
            // True is returned after an upload, when no heartbeat was due, and after a caught
            // exception.
            return true;
        }

        /// <summary>
        /// Passes when the RenewablePeriodFlow feature is off; when it is on, passes only if the
        /// policy control logic reports the warranty as extended or the 30-day heartbeat from
        /// IsProcessNonConfigurableHB is due.
        /// </summary>
        private bool RenewablePeriodControlLogicCheck(string lastHBScan, DeviceDetails deviceDetails)
        {
            if (PolicyProcessor.GetFeatureStateAsync(EFeatureName.RenewablePeriodFlow, ELaunchContext.Plugin).ConfigureAwait(false).GetAwaiter().GetResult())
            {
                // Warranty Control Logic
                bool warrantyExtended = PolicyProcessor.CheckControlLogicAsync(ERenewablePeriodFlow.RenewablePeriodFlow).ConfigureAwait(false).GetAwaiter().GetResult();
                // Example: the feature is on, the warranty is not extended and the last heartbeat
                // was 10 days ago; this gives false, so the check fails and no heartbeat is sent.
                bool nonConfigHeartbeat = IsProcessNonConfigurableHB(lastHBScan, deviceDetails.ManufacturingDate);
                if (!warrantyExtended && !nonConfigHeartbeat)
                {
                    _logger.Info("System is out of renewable warranty.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the outcome of an anonymous registration when no registration ID is stored;
        /// otherwise it updates the registered version unless the RegistrationVersion setting reads
        /// as true, and returns true. Any exception is logged and gives false.
        /// </summary>
        private async Task<bool> UpdateRegistrationDetailsAsync()
        {
            try
            {
                RegisterResponse registerResponse = await CentralDataStore.GetRegistrationDetailsAsync().ConfigureAwait(false);
                if (registerResponse is null || String.IsNullOrEmpty(registerResponse.RegistrationId))
                {
                    return await Registration.DoAnonymousRegistrationAsync().ConfigureAwait(false);
                }

                var skipVersion = await CentralDataStore.GetAppSettingsValueAsync(EAppSetting.RegistrationVersion).ConfigureAwait(false);
                // A setting value that reads as true skips the version update.
                if (!ExUtility.GetBoolValueFromString(skipVersion))
                {
                    await Registration.UpdateVersionAsync().ConfigureAwait(false);
                }

                return true;

            }
            catch (Exception ex)
            {
                _logger.Error("Error while Update Registration Details Async during HB: " + ex.Message);
            }
            return false;
        }

        private async Task<HBRequestDetails> CreateHbRequestAsync(DeviceDetails deviceDetails, bool isRegistered, bool uploadSetting)
        {
            // The time is stamped while the request is being built, so the next periodicity window
            // starts now whatever the outcome of the post.
            await CentralDataStore.SaveAppSettingValueAsync(EAppSetting.HeartBeatLastScanUnixTime, Extention.ToUnixTimeStamp(DateTime.Now).ToString());

            var dbAlertDetails = await CentralDataStore.GetAlertInformationforHBAsync().ConfigureAwait(false);
            var softwareScanDetails = await CentralDataStore.GetAntiVirusScanHistoryForHBAsync().ConfigureAwait(false);
            var applCrash = await CentralDataStore.GetAppCrashBsodCountInLast24HoursAsync().ConfigureAwait(false);
            var warranty = await CentralDataStore.GetWarrantyAsync().ConfigureAwait(false);
            // With no stored warranty, DateTime.MinValue is used, so any valid entitlement date
            // from the backend later sets CallWarranty.
            var entitlementLastModifiedDate = warranty != null ? warranty.ModifiedDate : DateTime.MinValue;
            _logger.Debug("Calling HeartBeat API");
            return new HBRequestDetails
            {
                DeviceDetails = deviceDetails,
                IsRegistered = isRegistered,
                Alerts = dbAlertDetails,
                SoftwareScanDetails = softwareScanDetails,
                ApplCrash = applCrash,
                UploadSetting = uploadSetting,
                LastQueriedEntitlementDate = entitlementLastModifiedDate
            };

        }

        /// <summary>
        /// Posts the payload and turns the reply into an HBResponseDetails. It returns null only
        /// when the domain check fails; otherwise it returns an object whose Status and
        /// CallWarranty are set only on a success code.
        /// </summary>
        private async Task<HBResponseDetails> UploadHeartBeatAsync(HBRequestDetails hbRequestDetails, DMSA.DCSA_Summary_Log ddvSummaryInfo)
        {
            String errorCode;
            var hbResponseDetails = new HBResponseDetails();

            // The post is made only if the certificate utility accepts the configured address's
            // domain.
            if (!_certificateUtility.ValidateDomain(_url))
            {
                _logger.Error("Invalid Domain while sending HB " + _url);
                return null;
            }

            // CreateJsonHeartBeat fills the shared Message instance, so the value here is that
            // same object unless building failed.
            var message = CreateJsonHeartBeat(hbRequestDetails, ddvSummaryInfo);

            var msgToPrint = JsonSerializer.Serialize(message);
            _logger.Debug($"Inside SendHeartBeat - Message : {msgToPrint}");

            var installDetails = await CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false);
            // Both the token and the API key are derived from the installed build; installDetails
            // may be null, in which case a null build is passed.
            var token = _fileUploadKeyProvider.GetGeneratedHBKey(installDetails?.Build);
            var apiKey = _fileUploadKeyProvider.GetHeartBeatETorritixApiKey(installDetails?.Build);

            var subClientType = Extention.GetAsyncResult(CentralDataStore.GetSubClientTypeAsync());
            // These header values go into one argument of PerformAction and the API key and token
            // into another; DeviceID carries the service tag.
            Dictionary<string, string> headerParams = new Dictionary<string, string>
            {
                { "ClientVersion", installDetails?.Version },
                { "SubClientType", subClientType.ToString() },
                { "DeviceID", hbRequestDetails.DeviceDetails.ServiceTag }
            };

            Dictionary<string, string> addHeaderParams = new Dictionary<string, string>
            {
                { "apikey", apiKey },
                { "Token", token }
            };

            // Formed as base address + install ID + "/info", for example base + "abc" + "/info".
            string uri = _url + hbRequestDetails.DeviceDetails.InstallID + "/info";

            HeartBeatResponse heartBeatResponse = _restClient.PerformAction<object, HeartBeatResponse>(EHttpRestVerb.POST,
                    uri,
                    addHeaderParams,
                    message,
                    headerParams,
                    out errorCode);

            // Only response code "10" counts as success; any other code, or a null response,
            // leaves the details at their defaults.
            if (heartBeatResponse?.Code == "10")
            {
                _logger.Info("HeartBeat Sent to backend Successfully");
                //Payload is null then no patch exist, otherwise has a patch available
                hbResponseDetails.CheckSumHBResponse = heartBeatResponse.Payload;
                hbResponseDetails.Status = true;

                DateTime backendLastUpdatedDate = DateTime.MinValue;

                if (!string.IsNullOrEmpty(heartBeatResponse.EntitlementLastUpdatedDate))
                {
                    // The exact "yyyy-MM-dd" check only validates the shape; the value is then
                    // converted with Convert.ToDateTime using the current culture.
                    if (DateTime.TryParseExact(heartBeatResponse.EntitlementLastUpdatedDate, "yyyy-MM-dd", null, DateTimeStyles.None, out _))
                    {
                        backendLastUpdatedDate = Convert.ToDateTime(heartBeatResponse.EntitlementLastUpdatedDate);
                    }
                    else
                    {
                        _logger.Debug("Entitlement LastUpdated Date from Heart Beat is not a valid date");
                    }
                }

                // LastQueriedEntitlementDate is the local warranty record's ModifiedDate, or
                // DateTime.MinValue when there is no record.
                DateTime lastQueriedDate = Convert.ToDateTime(hbRequestDetails.LastQueriedEntitlementDate);

                // CallWarranty is set only when the backend reports an entitlement change newer
                // than the locally stored warranty; an invalid or missing backend date stays at
                // MinValue and never sets it.
                if (backendLastUpdatedDate > lastQueriedDate)
                {
                    hbResponseDetails.CallWarranty = true;
                }

            }
            return hbResponseDetails;
        }

        /// <summary>
        /// Passes a checksum payload on for auto-update handling and then clears it on the returned
        /// object; a null response, or one without a payload, is only logged.
        /// </summary>
        private async Task<HBResponseDetails> CheckApiResponseAsync(HBResponseDetails hbResponseDetails)
        {
            if (hbResponseDetails != null && hbResponseDetails.CheckSumHBResponse != null)
            {
                _logger.Debug("HeartBeat Response has data");
                await CheckForCheckSumvalueAsync(hbResponseDetails.CheckSumHBResponse);
                hbResponseDetails.CheckSumHBResponse = null;
            }
            else
            {
                _logger.Error("HeartBeat Response is null");
            }
            return hbResponseDetails;
        }

        /// <summary>
        /// Returns the newest summary file by creation time, parsed by DdvSummaryInfo, excluding
        /// files whose underscore-separated name parts include exactly "Alerts". For example,
        /// "X_Alerts_1.xml" splits into "X", "Alerts", "1.xml" and is excluded, while
        /// "X_Alerts.xml" yields "Alerts.xml" and is kept.
        /// </summary>
        private DMSA.DCSA_Summary_Log DdvSummaryDetails(string programDataDDVDir)
        {
            DMSA.DCSA_Summary_Log ddvSummary = null;
            IOrderedEnumerable<FileInfo> DDVFiles = null;

            if (Directory.Exists(programDataDDVDir))
            {
                DDVFiles = from f in DirectoryUtility.GetFileInfos(programDataDDVDir, HeartBeatConstants.SummaryFilesExpression)
                           .Where(x => !x.Name.Split('_').Contains("Alerts"))
                           orderby f.CreationTime descending
                           select f;
            }

            if (DDVFiles != null && DDVFiles.Any())
            {
                FileInfo fileInfo = DDVFiles.FirstOrDefault();
                // FullName is an absolute path, so the Path.Combine below returns it unchanged.
                var ddvxmlpath = fileInfo != null ? fileInfo.FullName : string.Empty;
                _logger.Debug("Getting Device Details from DDV");
                ddvSummary = DdvSummaryInfo.ReadSupportAssistAgentSoftwareBundle(Path.Combine(programDataDDVDir, ddvxmlpath));
            }
            // Null when the directory is missing or holds no matching file.
            return ddvSummary;
        }

        /// <summary>
        /// Checks for CheckSum value and base on the between values calls the UpdateManager EXe to trigger auto update
        /// </summary>
        private async Task CheckForCheckSumvalueAsync(CheckSumHBResponse checkSumData)
        {
            _logger.Debug("Check For Check Sum value is Begin");

            await CheckforCheckSumValueCatalogListAsync(checkSumData);

        }

        /// <summary>
        /// Only the first catalog entry whose WMI filter matches is considered; the loop breaks
        /// after it whether or not the checksum differs. Entries before it with non-matching
        /// filters are skipped.
        /// </summary>
        private async Task CheckforCheckSumValueCatalogListAsync(CheckSumHBResponse checkSumData)
        {
            if (checkSumData.CatalogList != null && checkSumData.CatalogList.Count > 0)
            {
                _logger.Debug($"checking for value for {EDriverType.SupportAssist} to check if Autoupgrade needs to be triggered");

                foreach (var cData in checkSumData.CatalogList)
                {
                    if (GetWMIValue(cData.Filter))
                    {
                        // The stored checksum is kept under the SupportAssistCatalog type, the
                        // same type that SaveCheckSum writes in CheckForAutoUpdate.
                        var oldCheckSum = await CentralDataStore.GetCheckSumDetailsAsync(EDriverType.SupportAssistCatalog).ConfigureAwait(false);
                        // string.Equals compares ordinally and is case-sensitive; a missing stored
                        // checksum compared with any non-null value counts as a mismatch.
                        if (!string.Equals(cData.CheckSum, oldCheckSum))
                        {
                            _logger.Debug($"CheckSum is mismatch for {EDriverType.SupportAssist}, so starting the AutoUpgrade");
                            CheckForAutoUpdate(cData);
                            break;
                        }
                        else
                        {
                            _logger.Debug($"CheckSum is match for {EDriverType.SupportAssist} so not checking for AutoUpgrade");
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gathers install, project type, full-package and permission information, asks the
        /// auto-update component whether an update exists, and either launches the upgrade or
        /// records the new checksum as current. Exceptions propagate up to UploadHeartBeatAsync's
        /// catch.
        /// </summary>
        private void CheckForAutoUpdate(CheckSumHBResponseDetails cData)
        {
            //Check For AutoUpdate
            var installInfo = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            var projectType = Extention.GetAsyncResult(CentralDataStore.GetSubClientTypeAsync());
            bool fpInstalled = ExUtility.GetBoolValueFromString(CentralDataStore.GetAppSettingsValueAsync(EAppSetting.FullPackageInstalled).ConfigureAwait(false).GetAwaiter().GetResult());
            bool isEnabled = Extention.GetAsyncResult(SharedPlugin.IsAutoUpgradeAllowedAsync());

            _logger.Info($"IsAutoUpdateAllowed :{isEnabled}, IsFullPackageInstalled:{fpInstalled}, InstalledVersion:{installInfo.Version}");

            if (fpInstalled && !string.IsNullOrEmpty(installInfo.Version))
            {
                var versionInfo = installInfo.Version.Split('.');
                versionInfo[3] = Convert.ToString(Convert.ToInt32(versionInfo[3]) + 1);
                installInfo.Version = String.Join(".", versionInfo);
            }

            // The registry "Version" value is passed to the update check as the installed
            // component version.
            var dmInstalled = _registryUtility.GetPropertyValue("Version");

            var proxy = Extention.GetAsyncResult(CentralDataStore.GetProxyAsync());
            // The stored proxy is converted so that the update check goes through the same proxy.
            WebProxy webProxy = ProxyUtility.ConvertProxyToWebProxy(proxy);

            bool IsUpdateAvailable = _autoUpdate.CheckForAutoUpdate(installInfo.Version, projectType.ToString(), dmInstalled, webProxy);

            // An upgrade is launched only when auto-upgrade is allowed and an update exists; in
            // every other case the new checksum is stored as current.
            if (isEnabled && IsUpdateAvailable)
            {
                var appState = CentralDataStore.GetCurrentAppStateAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                // The upgrade is skipped only when some app-state entry reports IsServiceBusy and
                // some entry, not necessarily the same one, has the Plugin launch context; a null
                // state list allows it.
                if (appState == null || !(appState.Any(x => x.IsServiceBusy) && appState.Any(x => x.Context == ELaunchContext.Plugin)))
                {
                    _logger.Info("Initiating AutoUpdate as part of Heartbeat flow");
                    // The new checksum is kept as Highchecksum while the stored catalog checksum
                    // stays unchanged, so a later heartbeat with the same catalog still sees a
                    // mismatch.
                    CentralDataStore.SaveAppSettingValueAsync(EAppSetting.Highchecksum, cData.CheckSum);
                    AutoUpgradeUtilities.InitiateAutoUpgradeSystemContext(EProcessArgument.AutoUpgrade, installInfo.InstallBinDir, _certificateUtility, _serviceWindowLauncher);

                }
                else
                {
                    _logger.Info("user triggered scan, scanoperation in propgress hence skipping auto update");
                }
            }
            else
            {
                // Storing the checksum makes later heartbeats with the same catalog match, and
                // clearing Highchecksum drops any pending value.
                SaveCheckSum(cData.CheckSum, EDriverType.SupportAssistCatalog);
                CentralDataStore.SaveAppSettingValueAsync(EAppSetting.Highchecksum, string.Empty);
            }
        }

        /// <summary>
        /// Stores the checksum with its driver type and the local modification time; the save is
        /// started without being awaited.
        /// </summary>
        private void SaveCheckSum(string checkSum, EDriverType driverType)
        {
            var checkSumInfo = new CheckSumDetails
            {
                CheckSumValue = checkSum,
                Type = driverType.ToString(),
                ModifiedTime = DateTime.Now
            };
            CentralDataStore.SaveCheckSumDetailsAsync(checkSumInfo);
            _logger.Debug($"Checksum new value saved for {driverType.ToString()}");
        }

        /// <summary>
        /// A filter of "*" always matches. Otherwise the WMI query is run and the result is true
        /// only if the text of the last returned object is non-empty. An empty result set, a null
        /// filter or any query error gives false.
        /// </summary>
        private bool GetWMIValue(string wmiQuery)
        {
            try
            {
                _logger.Debug("GetWMIValue is called");
                if (wmiQuery.Equals("*"))
                {
                    return true;
                }
                using var searcher = new System.Management.ManagementObjectSearcher(wmiQuery);
                string queryValue = string.Empty;

                using var queryResults = searcher.Get();
                foreach (System.Management.ManagementBaseObject queryResult in queryResults)
                {
                    // Convert.ToString calls the object's ToString; each result overwrites the
                    // previous one, so only the last is checked.
                    queryValue = Convert.ToString(queryResult);
                }

                if (!string.IsNullOrEmpty(queryValue))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                _logger.Error("An exception occured while quering GetWMIValue : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reports whether 30 days have passed since the last heartbeat, or, when none is recorded,
        /// since the manufacturing date. For example, a last heartbeat 31 days ago gives true and
        /// one 10 days ago gives false. With no last heartbeat and a MinValue manufacturing date,
        /// or with an unparsable timestamp, the result is false.
        /// </summary>
        private bool IsProcessNonConfigurableHB(string lastHbScan, DateTime manufacturingDate)
        {
            try
            {
                if (string.IsNullOrEmpty(lastHbScan))
                {
                    if (manufacturingDate != DateTime.MinValue)
                    {
                        return (manufacturingDate.AddDays(30)) <= DateTime.Now;
                    }
                }
                else
                {
                    return ((Extention.ConvertToSystemDateTimeFromUnixTimeStamp(Convert.ToInt64(lastHbScan))).AddDays(30)) <= DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception occured in DailyWorkflowTask.IsProcessNonConfigurableHB: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Decides whether a heartbeat is due. The first heartbeat is always due. With dynamic
        /// periodicity on, the interval is 6 hours within 21 days of first boot and 12 hours up to
        /// 42 days; in all other cases it is 24 hours. For example, with the flag on, first boot 10
        /// days ago and the last heartbeat 7 hours ago, the 6-hour window has passed, so the result
        /// is true.
        /// </summary>
        private bool CheckPeriodicity(string lastHBScan, DateTime firstBootDate)
        {
            // An unparsable timestamp in lastHBScan later makes Convert.ToInt64 throw, which is
            // caught by UploadHeartBeatAsync.
            bool dynamicPeriodicityFlag = ExUtility.GetBoolValueFromString(CentralDataStore.GetAppSettingsValueAsync(EAppSetting.DynamicPeriodicity).ConfigureAwait(false).GetAwaiter().GetResult());
            bool heartBeatRequired = false;

            //Backup mechanism for first boot date could be shipped date.
            if (firstBootDate == DateTime.MinValue)
            {
                _logger.Debug("FirstBootDate is not valid and hence updating with shipped date");
                var assetinfo = CentralDataStore.GetAssetDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                if (assetinfo != null)
                {
                    // If the asset record is missing or its ShippedDate is also MinValue,
                    // AddDays(21) and AddDays(42) fall far in the past, so the 24-hour interval
                    // applies.
                    firstBootDate = assetinfo.ShippedDate;
                }
            }
            if (String.IsNullOrEmpty(lastHBScan))
            {
                heartBeatRequired = true;
            }
            else
            {
                // The branches are checked in order, so days 0 to 21 after first boot use 6 hours
                // and days 22 to 42 use 12 hours.
                if (dynamicPeriodicityFlag && DateTime.Now <= firstBootDate.AddDays(21))
                {
                    if ((Extention.ConvertToSystemDateTimeFromUnixTimeStamp(Convert.ToInt64(lastHBScan))).AddHours(6) <= DateTime.Now)
                    {
                        heartBeatRequired = true;
                    }

                }
                else if (dynamicPeriodicityFlag && DateTime.Now <= firstBootDate.AddDays(42))
                {
                    if ((Extention.ConvertToSystemDateTimeFromUnixTimeStamp(Convert.ToInt64(lastHBScan))).AddHours(12) <= DateTime.Now)
                    {
                        heartBeatRequired = true;
                    }
                }
                else
                {
                    if ((Extention.ConvertToSystemDateTimeFromUnixTimeStamp(Convert.ToInt64(lastHBScan))).AddHours(24) <= DateTime.Now)
                    {
                        heartBeatRequired = true;
                    }
                }
            }
            return heartBeatRequired;
        }

        /// <summary>
        /// Builds the payload on the Message object, starting from an empty message and description,
        /// with the BSOD count and the alert flags cleared. Returns null on any error, and that null
        /// is then posted.
        /// </summary>
        private dynamic CreateJsonHeartBeat(HBRequestDetails hbRequestDetail, DMSA.DCSA_Summary_Log ddvSummaryInfos)
        {
            // The inputs are copied into fields because the helper methods read them from there
            // rather than from parameters.
            ddvSummaryInfo = ddvSummaryInfos;
            this.hbRequestDetails = hbRequestDetail;
            ((IDictionary<string, object>)Message).Clear();
            Message.MetaData = new ExpandoObject();
            Description.Clear();
            bsodCount = 0;
            HasCriticalAlert = false;
            IsEnabled = false;
            try
            {
                _logger.Debug("Creating the Heartbeat Json request object");
                // Without upload consent, only a minimal MetaData is sent, with EULA false and the
                // install ID; no Information section is created.
                if (!hbRequestDetails.UploadSetting)
                {

                    Message.MetaData.SchemaVersion = 1.1;
                    Message.MetaData.UTCDate = DateTime.UtcNow;
                    Message.MetaData.EULA = false;
                    Message.MetaData.InstallID = hbRequestDetails.DeviceDetails.InstallID;
                }
                else
                {
                    // This must run first because it creates Message.Information, which
                    // CreateAlert, DeriveAlert and the later steps write into.
                    CreateBasicMetaMessages();
                    // Status starts as information; CreateAlert and AntivirusAndMalwareInfo can
                    // then overwrite it.
                    Status = HeartBeatConstants.statusInformation;
                    _logger.Debug($"Inside CreateJsonHeartBeat -  Number of Alerts is {hbRequestDetails?.Alerts?.Count}");
                    CreateAlert();

                    // DiskSize is parsed with the invariant culture and divided by 1024 three
                    // times; for example, 10737418240 gives "10.00 GB", which is not below 10 and
                    // so adds no low-disk note.
                    double selectedDiskSize = Convert.ToDouble(hbRequestDetails.DeviceDetails.DiskSize, CultureInfo.InvariantCulture);
                    var driveFreeSpace = (selectedDiskSize / 1024 / 1024) / 1024;
                    Message.Information.SystemDriveFreeSpace = string.Format("{0:0.00} GB", driveFreeSpace);

                    if (driveFreeSpace < 10)
                    {
                        Description.Add(HeartBeatConstants.descrLowDiskSpace);
                    }

                    ComputeAllUasage();
                    AntivirusAndMalwareInfo();

                    StringBuilder metadataDescrption = new StringBuilder();
                    // Description is never empty here, because CreateAlert always adds at least
                    // one entry: the no-failure note when there are no alerts, or an entry from
                    // AlertDetails when there are.
                    metadataDescrption.Append(Description[0]);
                    for (int i = 1; i < Description.Count; i++)
                    {
                        metadataDescrption = metadataDescrption.Append("; " + Description[i]);
                    }

                    // Status and Description are written last so that they reflect every step
                    // above.
                    Message.MetaData.Status = Status;
                    Message.MetaData.Description = Convert.ToString(metadataDescrption);
                }
                _logger.Debug("Exiting CreateJsonHeartBeat");
                // The shared Message instance itself is returned, and the next build clears it.
                return Message;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error while creating HeartBeat Message : {ex}");
                return null;
            }
        }

        /// <summary>
        /// Alerts with the fixed BSOD trap identifier are only counted, all others become
        /// Information entries through DeriveAlert, and AlertDetails then sets the status. With no
        /// alerts, the status is information with the no-failure note.
        /// </summary>
        private void CreateAlert()
        {
            if (hbRequestDetails.Alerts != null && hbRequestDetails.Alerts.Count != 0)
            {
                foreach (var alert in hbRequestDetails.Alerts)
                {
                    // BSOD alerts still count toward hbRequestDetails.Alerts.Count, which
                    // AlertDetails tests, and they still take part in the ENABLED check below.
                    if (alert.TrapId == "5B811466-32B7-438F-A153-129257C58370")
                    {
                        bsodCount++;
                    }
                    else
                    {
                        DeriveAlert(alert);
                    }
                    if (!IsEnabled)
                    {
                        IsEnabled = string.Compare(alert.AutoCaseType, "ENABLED", true) == 0;
                    }
                }
                AlertDetails();
            }
            else
            {
                if (Description.Count == 0)
                {
                    Status = HeartBeatConstants.statusInformation;
                    Description.Add(HeartBeatConstants.descrNoFail);
                }
            }
        }

        /// <summary>
        /// Adds one Information entry with Source, Type and Status for the alert. Any exception is
        /// logged and the entry is left as far as it was built.
        /// </summary>
        private void DeriveAlert(AlertDetails alert)
        {
            try
            {
                // The key is "Commodity-" followed by TrapId and EventId with no separator; for
                // example, Battery, T1 and 7 give "Battery-T17". A missing commodity uses "Other".
                var alertKey = string.Format("{0}-{1}{2}",
                                       string.IsNullOrEmpty(alert.Commodity) ? "Other" : alert.Commodity,
                                       alert.TrapId,
                                       alert.EventId);
                _logger.Debug($"Inside CreateJsonHeartBeat -  Alert Information {alertKey}");
                ((IDictionary<string, object>)Message.Information)[alertKey] = new ExpandoObject();
                ((IDictionary<string, object>)((IDictionary<string, object>)Message.Information)[alertKey]).Add("Source", alert.EventSource);
                // Alerts from the DDV source are typed as predictive failures and all others as
                // diagnostics failures; a null EventSource throws here, leaving the entry with
                // only its Source.
                if (alert.EventSource.Equals("DDV"))
                {
                    ((IDictionary<string, object>)((IDictionary<string, object>)Message.Information)[alertKey]).Add("Type", HeartBeatConstants.predictiveFailure);

                }
                else
                {
                    ((IDictionary<string, object>)((IDictionary<string, object>)Message.Information)[alertKey]).Add("Type", HeartBeatConstants.diagnosticsFailure);
                }

                if (!string.IsNullOrEmpty(alert.Commodity))
                {
                    // These four commodities are always reported as errors, whatever their
                    // severity, and they mark the build as having a critical alert.
                    if (alert.Commodity.Equals("SSD") || alert.Commodity.Equals("HardDrive") || alert.Commodity.Equals("Battery") || alert.Commodity.Equals("Memory"))
                    {
                        ((IDictionary<string, object>)((IDictionary<string, object>)Message.Information)[alertKey]).Add("Status", HeartBeatConstants.statusError);
                        HasCriticalAlert = true;
                    }
                    else
                    {
                        ((IDictionary<string, object>)((IDictionary<string, object>)Message.Information)[alertKey]).Add("Status", Severity(alert.Severity));
                    }
                }
                else
                {
                    ((IDictionary<string, object>)((IDictionary<string, object>)Message.Information)[alertKey]).Add("Status", Severity(alert.Severity));
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error while excuting DeriveAlert: " + ex.Message);
            }
        }

        /// <summary>
        /// Sets Status and Description from the alert flags, in the order non-critical, BSOD,
        /// critical. For example, two non-critical alerts with auto-case ENABLED and four BSODs
        /// give a warning, descrHwFailure and "System recorded 4 BSOD". A critical alert with
        /// ENABLED ends as an error; without ENABLED, both paths fall back to information.
        /// </summary>
        private void AlertDetails()
        {
            if (hbRequestDetails.Alerts.Count > 0 && !HasCriticalAlert)
            {
                if (IsEnabled)
                {
                    Status = HeartBeatConstants.statusWarning;
                    Description.Add(HeartBeatConstants.descrHwFailure);
                }
                else
                {
                    Status = HeartBeatConstants.statusInformation;
                    Description.Add(HeartBeatConstants.statusInformation);
                }
            }
            if (bsodCount > 0)
            {
                // BSODCount24hrs is written only when at least one BSOD was counted.
                Message.Information.BSODCount24hrs = bsodCount;
                Description.Add($"System recorded {bsodCount} BSOD");
            }

            if (hbRequestDetails.Alerts.Count > 0 && HasCriticalAlert)
            {
                _logger.Debug("Inside CreateJsonHeartBeat -  Hardware failure detected");
                if (IsEnabled)
                {
                    Status = HeartBeatConstants.statusError;
                    Description.Add(HeartBeatConstants.descrCrHwFailure);
                }
                else
                {
                    Status = HeartBeatConstants.statusInformation;
                    Description.Add(HeartBeatConstants.statusInformation);
                }
            }
            else
            {
                // More than three BSODs without a critical alert forces a warning, overriding an
                // information status set above.
                if (bsodCount > 3)
                {
                    _logger.Debug($"Inside CreateJsonHeartBeat -  BSOD Count since last heart beat is {bsodCount}");
                    Status = HeartBeatConstants.statusWarning;
                }
            }
        }

        /// <summary>
        /// Fills the full MetaData and creates the Information section; the install details and
        /// sub-client type are fetched synchronously from the central data store.
        /// </summary>
        private void CreateBasicMetaMessages()
        {
            var installInfo = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();

            Message.MetaData.SchemaVersion = 1.1;
            Message.MetaData.AgentVersion = installInfo?.Version;
            Message.MetaData.ServiceTag = hbRequestDetails.DeviceDetails.ServiceTag;
            Message.MetaData.Model = hbRequestDetails.DeviceDetails.Model;
            Message.MetaData.Registered = hbRequestDetails.IsRegistered;
            Message.MetaData.OSVersion = hbRequestDetails.DeviceDetails.OSVersion;
            Message.MetaData.SPVersion = hbRequestDetails.DeviceDetails.OSSPVersion;
            Message.MetaData.UTCDate = DateTime.UtcNow;
            Message.MetaData.EULA = true;
            Message.MetaData.InstallID = hbRequestDetails.DeviceDetails.InstallID;
            Message.MetaData.ClientType = HeartBeatConstants.ClientType;
            var projectType = Extention.GetAsyncResult(CentralDataStore.GetSubClientTypeAsync());
            Message.MetaData.ClientSubType = Convert.ToString(projectType);
            Message.MetaData.BIOSVersion = hbRequestDetails.DeviceDetails.BiosVersion;

            Message.Information = new ExpandoObject();
            Message.Information.LocalDate = DateTime.Now;
            TimeSpan systemOffset = System.DateTimeOffset.Now.Offset;
            // Adds the machine's current UTC offset to the stored boot time to give the reported
            // LastBootUpDate.
            Message.Information.LastBootUpDate = (DateTime)(hbRequestDetails.DeviceDetails.LastBootUpTime + systemOffset);
            Message.Information.WindowsUpdatedRunDate = _registryUtility.GetWindowsUpdatedTime();
            Message.Information.ApplicationCrashesLast24hrs = hbRequestDetails.ApplCrash;

        }

        /// <summary>
        /// Runs only when a summary file was found; each usage figure is reported only when
        /// positive, and a value above 80 adds a description note.
        /// </summary>
        private void ComputeAllUasage()
        {
            if (ddvSummaryInfo != null)
            {
                double memUsage = ComputeMemUsage(ddvSummaryInfo);
                if (memUsage > 0)
                {
                    Message.Information.HighMemUsage = memUsage;
                    if (memUsage > 80)
                    {
                        Description.Add(HeartBeatConstants.descrHighMemUsage);
                    }
                }

                int cpuUsage = ComputeCPUUsage(ddvSummaryInfo);
                if (cpuUsage > 0)
                {
                    Message.Information.HighCPUUsage = cpuUsage;
                    if (cpuUsage > 80)
                    {
                        Description.Add(HeartBeatConstants.descrCPUUsage);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when scan history exists. It reports virus and spyware status and sets a
        /// warning unless both status strings contain "Not".
        /// </summary>
        private void AntivirusAndMalwareInfo()
        {
            if (hbRequestDetails.SoftwareScanDetails != null && hbRequestDetails.SoftwareScanDetails.Count != 0)
            {
                var antiVirusStatus = ComputeSoftwareVirusScanStatus(hbRequestDetails.SoftwareScanDetails);
                Message.Information.AV = antiVirusStatus;

                var antiMalwareStatus = ComputeSoftwareMalwareScanStatus(hbRequestDetails.SoftwareScanDetails);
                Message.Information.Malware = antiMalwareStatus;

                //Temporary Fix. InstalledAntiVirus Application count 
                Message.Information.AVApplications = 1;

                if (!antiVirusStatus.Contains("Not") || !antiMalwareStatus.Contains("Not"))
                {
                    Status = HeartBeatConstants.statusWarning;
                }
                // The description entry is added whichever status was computed.
                Description.Add(string.Format("Virus was {0} and Spyware was {1}", antiVirusStatus, antiMalwareStatus));
            }
        }

        /// <summary>
        /// Maps alert severity to status text: Warning becomes Error, Minor becomes Warning, and
        /// every other value becomes Information.
        /// </summary>
        private string Severity(ESeverity alertSeverity)
        {
            string severity = string.Empty;
            switch (alertSeverity)
            {
                case ESeverity.Warning:
                    severity = HeartBeatConstants.statusError;
                    break;
                case ESeverity.Minor:
                    severity = HeartBeatConstants.statusWarning;
                    break;
                default:
                    severity = HeartBeatConstants.statusInformation;
                    break;
            }
            _logger.Debug("Severity is executed");
            return severity;
        }

        /// <summary>
        /// Computes the used-memory percentage from installed RAM in MB and the available-memory
        /// estimate. For example, 8 GB is 8192 MB, and with 3072 MB available the result is 62.5.
        /// With 0 GB of RAM the division gives NaN or negative infinity, neither of which is above
        /// 0, so nothing is reported; a null Hardware_Info gives 0.
        /// </summary>
        private static double ComputeMemUsage(DMSA.DCSA_Summary_Log ddvSummaryInfo)
        {
            double availMem = 0;
            double usedMemPercen = 0;

            if (ddvSummaryInfo.Hardware_Info != null)
            {
                double systemExistingMem = (ddvSummaryInfo.Hardware_Info.System_RAM_GB * 1024);
                availMem = ComputeAvailMem(ddvSummaryInfo);

                usedMemPercen = ((systemExistingMem - availMem) / systemExistingMem) * 100;
            }
            return usedMemPercen;
        }

        /// <summary>
        /// Every check runs in order, so the result is the lower bound of the last bucket whose
        /// percentage is zero, or 0 when none is. For example, if only the 2048-2304 and above-3072
        /// buckets are zero, the result is 3072.
        /// </summary>
        private static double ComputeAvailMem(DMSA.DCSA_Summary_Log ddvSummaryInfo)
        {
            double availMem = 0;
            if (ddvSummaryInfo.Hardware_Info.AvailMem_0_256MB_Pct == 0)
            {
                availMem = 0;
            }
            if (ddvSummaryInfo.Hardware_Info.AvailMem_256_512MB_Pct == 0)
            {
                availMem = 256;
            }
            if (ddvSummaryInfo.Hardware_Info.AvailMem_512_768MB_Pct == 0)
            {
                availMem = 512;
            }
            if (ddvSummaryInfo.Hardware_Info.AvailMem_768_1024MB_Pct == 0)
            {
                availMem = 768;
            }
            if (ddvSummaryInfo.Hardware_Info.AvailMem_1024_1280MB_Pct == 0)
            {
                availMem = 1024;
            }
            if (ddvSummaryInfo.Hardware_Info.AvailMem_1280_1536MB_Pct == 0)
            {
                availMem = 1280;
            }
            if (ddvSummaryInfo.Hardware_Info.AvailMem_1536_1792MB_Pct == 0)
            {
                availMem = 1536;
            }
            if (ddvSummaryInfo.Hardware_Info.AvailMem_1792_2048MB_Pct == 0)
            {
                availMem = 1792;
            }
            if (ddvSummaryInfo.Hardware_Info.AvailMem_2048_2304MB_Pct == 0)
            {
                availMem = 2048;
            }
            if (ddvSummaryInfo.Hardware_Info.AvailMem_2304_2560MB_Pct == 0)
            {
                availMem = 2304;
            }
            if (ddvSummaryInfo.Hardware_Info.AvailMem_2560_2816MB_Pct == 0)
            {
                availMem = 2560;
            }
            if (ddvSummaryInfo.Hardware_Info.AvailMem_2816_3072MB_Pct == 0)
            {
                availMem = 2816;
            }
            if (ddvSummaryInfo.Hardware_Info.AvailMem_GT3072MB_Pct == 0)
            {
                availMem = 3072;
            }
            return availMem;
        }

        /// <summary>
        /// Returns the upper bound of the highest CPU bucket that has any share. For example, an
        /// empty 80-100 bucket and a non-zero 60-80 bucket give 80; all-empty buckets or a null
        /// Hardware_Info give 0.
        /// </summary>
        private int ComputeCPUUsage(DMSA.DCSA_Summary_Log ddvSummaryInfo)
        {
            int cpuUsage = 0;
            if (ddvSummaryInfo.Hardware_Info != null)
            {
                if (ddvSummaryInfo.Hardware_Info.CPU_80_100_Pct > 0)
                {
                    cpuUsage = 100;
                }
                else if (ddvSummaryInfo.Hardware_Info.CPU_60_80_Pct > 0)
                {
                    cpuUsage = 80;
                }
                else if (ddvSummaryInfo.Hardware_Info.CPU_40_60_Pct > 0)
                {
                    cpuUsage = 60;
                }
                else if (ddvSummaryInfo.Hardware_Info.CPU_20_40_Pct > 0)
                {
                    cpuUsage = 40;
                }
                else if (ddvSummaryInfo.Hardware_Info.CPU_1_20_Pct > 0)
                {
                    cpuUsage = 20;
                }
            }
            _logger.Debug("ComputeCPUUsage is excuted");
            return cpuUsage;
        }

        /// <summary>
        /// The scans are walked in list order, and the last completed scan with detections decides
        /// the result. For example, one scan with 3 viruses detected and 3 deleted gives cleaned,
        /// and a later scan with 2 detected and 1 deleted changes it to detected. The "COMPLETE"
        /// match is case-sensitive, and a null FinalResult throws.
        /// </summary>
        private string ComputeSoftwareVirusScanStatus(List<ScanResult> softwareScanDetails)
        {
            var antiVirusStatus = HeartBeatConstants.scanStatusNotDetected;
            foreach (var scanDetail in softwareScanDetails)
            {
                if (scanDetail.FinalResult.Contains("COMPLETE") && scanDetail.VirusDetected > 0)
                {
                    antiVirusStatus = HeartBeatConstants.scanStatusDetected;

                    if (scanDetail.VirusDeleted == scanDetail.VirusDetected)
                    {
                        antiVirusStatus = HeartBeatConstants.scanStatusDetectedCleaned;
                    }
                }
            }
            _logger.Debug($"ComputeSoftwareVirusScanStatus is executed with status:{antiVirusStatus}");
            return antiVirusStatus;
        }

        /// <summary>
        /// Same rule as the virus status, applied to the spyware detected and deleted counts.
        /// </summary>
        private string ComputeSoftwareMalwareScanStatus(List<ScanResult> softwareScanDetails)
        {
            var antiMalwareStatus = HeartBeatConstants.scanStatusNotDetected;
            foreach (var scanDetail in softwareScanDetails)
            {
                if (scanDetail.FinalResult.Contains("COMPLETE") && scanDetail.SpywareDetected > 0)
                {
                    antiMalwareStatus = HeartBeatConstants.scanStatusDetected;

                    if (scanDetail.SpywareDeleted == scanDetail.SpywareDetected)
                    {
                        antiMalwareStatus = HeartBeatConstants.scanStatusDetectedCleaned;
                    }
                }
            }
            _logger.Debug($"ComputeSoftwareMalwareScanStatus is executed with status: {antiMalwareStatus}");
            return antiMalwareStatus;
        }
    }

}
