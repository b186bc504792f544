using System.Collections.Generic;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.AgentContracts
{
    /// <summary>
    /// Published contract of the file upload plugin.
    /// </summary>
    public interface IFileUpload
    {
        /// <summary>Describes the plugin to the agent.</summary>
        AgentPluginInfo GetAgentPluginInfo();

        /// <summary>Service type of the plugin.</summary>
        Task<EServiceType> GetServiceTypeAsync();

        /// <summary>Starts the plugin; the start runs in the background.</summary>
        void OnStartPlugin();

        /// <summary>Stops the plugin.</summary>
        void OnStopPlugin();

        /// <summary>Uploads the click feed on the periodic schedule.</summary>
        Task<FusDetails> UploadPeriodicClickFeedAsync();

        /// <summary>Uploads the click feed on demand.</summary>
        Task<FusDetails> UploadClickFeedAsync(EUploadType uploadType);

        /// <summary>Uploads a collection with the files the user chose.</summary>
        Task<FusDetails> UploadUserCollectionAsync(List<string> paths);

        /// <summary>Uploads the periodic collection.</summary>
        Task<FusDetails> UploadPeriodicCollectionAsync();

        /// <summary>Uploads the OOBE data.</summary>
        Task<bool> UploadOobeCollectionsAsync();

        /// <summary>Uploads a collection of the given kind.</summary>
        Task<FusDetails> UploadCollectionsAsync(EUploadType uploadType);

        /// <summary>Uploads the debug logs asked for.</summary>
        Task<FusDetails> UploadDebugLogsAsync(List<DebugLogsRequest> DebugLogs);

        /// <summary>Uploads the files of an alert.</summary>
        Task<FusDetails> UploadAlertFilesAsync(string batchId, EEventSource source, string diagFileName, bool isDDVArchive = false);

        /// <summary>Sends the antivirus client info.</summary>
        Task<ClientInfoServiceDetails> UploadDPPAntiVirusClientInfoAsync();

        /// <summary>Sends the add-on client info.</summary>
        Task<ClientInfoServiceDetails> UploadAddOnInfoAsync(List<AddOnDetails> addOnDetails, EClientInfoUploadReason uploadReason = EClientInfoUploadReason.Periodic);

        /// <summary>Sends the heartbeat.</summary>
        Task<bool> ProcessHeartBeatAsync(bool uploadSetting);

        /// <summary>Uploads a full or patch system info file.</summary>
        Task<FusDetails> UploadFullSysInfoAsync(string fullSysInfoPath, bool isPatch);

        /// <summary>Uploads the TPM failure debug logs, at most once a day.</summary>
        Task UploadTpmFailureDebugLogsAsync();
    }

    /// <summary>
    /// The agent's store of device, install, settings and history data.
    /// </summary>
    public interface ICentralDataStore
    {
        /// <summary>Value of a user preference.</summary>
        Task<string> GetPreferenceValueAsync(EPreference preference);

        /// <summary>Device kind of the client.</summary>
        Task<EProjectType> GetSubClientTypeAsync();

        /// <summary>Install of the client.</summary>
        Task<InstallDetails> GetInstallDetailsAsync();

        /// <summary>The device.</summary>
        Task<DeviceDetails> GetDeviceDetailsAsync();

        /// <summary>Stored customer contacts.</summary>
        Task<List<CustomerContact>> GetContactDetailsAsync();

        /// <summary>Registration of the device.</summary>
        Task<RegisterResponse> GetRegistrationDetailsAsync();

        /// <summary>Subscription of the installed McAfee product.</summary>
        Task<McAfeeSubscriptionDetails> GetMcAfeeAntiVirusInstalledDataAsync();

        /// <summary>Installed antivirus products.</summary>
        Task<List<AntiVirusInformation>> GetAllAntiVirusInstalledInformationAsync();

        /// <summary>Value of an application setting.</summary>
        Task<string> GetAppSettingsValueAsync(EAppSetting setting);

        /// <summary>Saves an application setting.</summary>
        Task SaveAppSettingValueAsync(EAppSetting setting, string value, bool isEncrypted = false);

        /// <summary>State of the connect toolkit.</summary>
        Task<TorritixConnectDetails> GetTorritixConnectDetailsAsync();

        /// <summary>Stored warranty.</summary>
        Task<WarrantyDetails> GetWarrantyAsync();

        /// <summary>Alerts for the heartbeat.</summary>
        Task<List<AlertDetails>> GetAlertInformationforHBAsync();

        /// <summary>Antivirus scans for the heartbeat.</summary>
        Task<List<ScanResult>> GetAntiVirusScanHistoryForHBAsync();

        /// <summary>Crashes and BSODs in the last 24 hours.</summary>
        Task<int> GetAppCrashBsodCountInLast24HoursAsync();

        /// <summary>Stored checksum of the given kind.</summary>
        Task<string> GetCheckSumDetailsAsync(EDriverType driverType);

        /// <summary>Saves a checksum.</summary>
        Task SaveCheckSumDetailsAsync(CheckSumDetails checkSumDetails);

        /// <summary>Proxy settings.</summary>
        Task<ProxyDetails> GetProxyAsync();

        /// <summary>Running states of the application.</summary>
        Task<IEnumerable<AppState>> GetCurrentAppStateAsync();

        /// <summary>Asset record of the device.</summary>
        Task<AssetDetails> GetAssetDetailsAsync();
    }

    /// <summary>
    /// The agent's policy plugin.
    /// </summary>
    public interface IPolicyManager
    {
        /// <summary>Whether the control logic of the flow allows it now.</summary>
        Task<bool> CheckControlLogicAsync(ERenewablePeriodFlow flow);

        /// <summary>Whether the feature is on in the given context.</summary>
        Task<bool> GetFeatureStateAsync(EFeatureName featureName, ELaunchContext context, string subFeatureName = null);
    }

    /// <summary>
    /// The agent's account plugin.
    /// </summary>
    public interface IMyAccount
    {
        /// <summary>Access token of the signed-in account, empty when anonymous.</summary>
        Task<string> GetAccessTokenAsync();
    }

    /// <summary>
    /// The agent's registration plugin.
    /// </summary>
    public interface IRegistrationManager
    {
        /// <summary>Registers the device anonymously unless it is registered already.</summary>
        Task<bool> DoAnonymousRegistrationAsync(bool forceRegistration = false, bool isUserInitiated = false);

        /// <summary>Sends the client version to the registration service.</summary>
        Task UpdateVersionAsync();
    }

    /// <summary>
    /// The agent's scheduler plugin; a due job raises the agent event of the same name.
    /// </summary>
    public interface IScheduler
    {
        /// <summary>Removes the job.</summary>
        Task UnRegisterAsync(string jobName);

        /// <summary>Adds or updates the job.</summary>
        Task RegisterOrUpdateAsync(SchedulerConfiguration configuration, string jobName, int delayInMinutes);
    }

    /// <summary>
    /// The agent's shared plugin.
    /// </summary>
    public interface ISharedPlugin
    {
        /// <summary>Whether the client may upgrade itself.</summary>
        Task<bool> IsAutoUpgradeAllowedAsync();
    }
}
