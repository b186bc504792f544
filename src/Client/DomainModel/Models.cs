using System;
using System.Collections.Generic;

namespace Torritix.SupportAssist.Client.DomainModel
{
    /// <summary>
    /// Result and record of one upload.
    /// </summary>
    public class FusDetails
    {
        /// <summary>
        /// Whether the upload got a token.
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Error number for the caller.
        /// </summary>
        public string ErrorNumber { get; set; }

        /// <summary>
        /// Description for the caller.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Code answered by the service.
        /// </summary>
        public string StatusCode { get; set; }

        /// <summary>
        /// Message answered by the service.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Token of the uploaded file.
        /// </summary>
        public string FusId { get; set; }

        /// <summary>
        /// Path of the uploaded package.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Batch id of the package.
        /// </summary>
        public string BatchId { get; set; }

        /// <summary>
        /// Source of the upload.
        /// </summary>
        public EScanSource SourceType { get; set; }

        /// <summary>
        /// Kind of upload.
        /// </summary>
        public EUploadType UploadType { get; set; }

        /// <summary>
        /// Kind of file.
        /// </summary>
        public EUploadFileType FileType { get; set; }

        /// <summary>
        /// Upload state.
        /// </summary>
        public EUploadStatus UploadStatus { get; set; }

        /// <summary>
        /// Last change of the record.
        /// </summary>
        public DateTime ModifiedDate { get; set; }
    }

    /// <summary>
    /// One kind of debug log asked for by a caller.
    /// </summary>
    public class DebugLogsRequest
    {
        /// <summary>
        /// Kind of log.
        /// </summary>
        public EDebugLogType DebugLogType { get; set; }

        /// <summary>
        /// Set when registration failed.
        /// </summary>
        public bool IsRegistrationFailure { get; set; }

        /// <summary>
        /// Set when the site configuration call failed.
        /// </summary>
        public bool IsSiteConfigCallFailed { get; set; }

        /// <summary>
        /// Paths of the log files to collect.
        /// </summary>
        public List<string> LogFilePath { get; set; }

        /// <summary>
        /// Package folder for custom logs.
        /// </summary>
        public string FolderName { get; set; }
    }

    /// <summary>
    /// Install of the client on this device.
    /// </summary>
    public class InstallDetails
    {
        /// <summary>
        /// Program data folder of the client.
        /// </summary>
        public string ProgramDataDir { get; set; }

        /// <summary>
        /// Data vault folder.
        /// </summary>
        public string ProgramDataDDVDir { get; set; }

        /// <summary>
        /// Software remediation folder.
        /// </summary>
        public string ProgramDataSREDir { get; set; }

        /// <summary>
        /// Update service folder.
        /// </summary>
        public string ProgramDataBDBDir { get; set; }

        /// <summary>
        /// Remediation component folder.
        /// </summary>
        public string ProgramDataSARemidiationDir { get; set; }

        /// <summary>
        /// Folder of the client's programs.
        /// </summary>
        public string InstallBinDir { get; set; }

        /// <summary>
        /// Backend environment (SIT, UAT or PROD).
        /// </summary>
        public string Build { get; set; }

        /// <summary>
        /// Client version, four numbers.
        /// </summary>
        public string Version { get; set; }
    }

    /// <summary>
    /// The device the client runs on.
    /// </summary>
    public class DeviceDetails
    {
        /// <summary>
        /// Service tag.
        /// </summary>
        public string ServiceTag { get; set; }

        /// <summary>
        /// Company name.
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// Install id.
        /// </summary>
        public string InstallID { get; set; }

        /// <summary>
        /// Model.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Operating system version.
        /// </summary>
        public string OSVersion { get; set; }

        /// <summary>
        /// Service pack version.
        /// </summary>
        public string OSSPVersion { get; set; }

        /// <summary>
        /// BIOS version.
        /// </summary>
        public string BiosVersion { get; set; }

        /// <summary>
        /// Free space of the system drive in bytes.
        /// </summary>
        public string DiskSize { get; set; }

        /// <summary>
        /// First boot.
        /// </summary>
        public DateTime FirstBootDate { get; set; }

        /// <summary>
        /// Manufacturing date.
        /// </summary>
        public DateTime ManufacturingDate { get; set; }

        /// <summary>
        /// Last boot, in UTC.
        /// </summary>
        public DateTime? LastBootUpTime { get; set; }
    }

    /// <summary>
    /// Contact of the customer.
    /// </summary>
    public class CustomerContact
    {
        /// <summary>
        /// First name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Email address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Phone number.
        /// </summary>
        public string PrimaryNumber { get; set; }

        /// <summary>
        /// Preferred language.
        /// </summary>
        public string PreferedLanguage { get; set; }
    }

    /// <summary>
    /// Registration of the device.
    /// </summary>
    public class RegisterResponse
    {
        /// <summary>
        /// Registration id.
        /// </summary>
        public string RegistrationId { get; set; }

        /// <summary>
        /// Whether the registration is anonymous.
        /// </summary>
        public bool IsAnonymousRegistration { get; set; }
    }

    /// <summary>
    /// Answer of the client info service.
    /// </summary>
    public class ClientInfoServiceDetails
    {
        /// <summary>
        /// Message answered.
        /// </summary>
        public string ResponseMessage { get; set; }

        /// <summary>
        /// Code answered.
        /// </summary>
        public string ResponseStatusCode { get; set; }
    }

    /// <summary>
    /// Client info sent to the client info service.
    /// </summary>
    public class ClientInfo
    {
        /// <summary>
        /// Antivirus details.
        /// </summary>
        public List<AVDetails> AVDetails { get; set; }

        /// <summary>
        /// Service tag.
        /// </summary>
        public string Servicetag { get; set; }

        /// <summary>
        /// Collection time.
        /// </summary>
        public DateTime CollectionDate { get; set; }

        /// <summary>
        /// Add-ons.
        /// </summary>
        public List<AddOnDetails> CustomAddOn { get; set; }
    }

    /// <summary>
    /// Antivirus details sent with client info.
    /// </summary>
    public class AVDetails
    {
        /// <summary>
        /// Affiliate id.
        /// </summary>
        public string Affid { get; set; }

        /// <summary>
        /// Whether a McAfee product is installed.
        /// </summary>
        public bool IsMcAfee { get; set; }

        /// <summary>
        /// 1 when active, 0 when expired.
        /// </summary>
        public int ProductStatus { get; set; }

        /// <summary>
        /// Product name.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Whether the definitions are current.
        /// </summary>
        public bool VirusUptodate { get; set; }

        /// <summary>
        /// 0 for a trial, else 1.
        /// </summary>
        public int Trial { get; set; }

        /// <summary>
        /// Package id.
        /// </summary>
        public string ProductGUID { get; set; }

        /// <summary>
        /// Days left, or days since expiry.
        /// </summary>
        public int DaysLeft { get; set; }
    }

    /// <summary>
    /// An add-on installed with the client.
    /// </summary>
    public class AddOnDetails
    {
        /// <summary>
        /// Add-on name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Add-on version.
        /// </summary>
        public string Version { get; set; }
    }

    /// <summary>
    /// When a scheduled job runs.
    /// </summary>
    public class SchedulerConfiguration
    {
        /// <summary>
        /// Kind of trigger.
        /// </summary>
        public PrimaryTriggerCondition PrimaryTriggerCondition { get; set; }

        /// <summary>
        /// Fixed interval.
        /// </summary>
        public int TimeIntervalInMinutes { get; set; }

        /// <summary>
        /// Lower bound of the random interval, in days.
        /// </summary>
        public int LowerRandomNumberInDay { get; set; }

        /// <summary>
        /// Upper bound of the random interval, in days.
        /// </summary>
        public int UpperRandomNumberInDay { get; set; }
    }

    /// <summary>
    /// Wrapper written around a toolkit log.
    /// </summary>
    public class ToolKitMetaData
    {
        /// <summary>
        /// Log type.
        /// </summary>
        public string LogType { get; set; }

        /// <summary>
        /// Client version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Mode.
        /// </summary>
        public string Mode { get; set; }

        /// <summary>
        /// Session id.
        /// </summary>
        public string SessionID { get; set; }

        /// <summary>
        /// Start time.
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// End time.
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// Service tag.
        /// </summary>
        public string ServiceTag { get; set; }

        /// <summary>
        /// User consent.
        /// </summary>
        public bool UserConsent { get; set; }

        /// <summary>
        /// Whether the EULA is accepted.
        /// </summary>
        public bool EULA { get; set; }

        /// <summary>
        /// Warranty status.
        /// </summary>
        public string Entitlement { get; set; }

        /// <summary>
        /// Whether the user is registered.
        /// </summary>
        public bool Registered { get; set; }

        /// <summary>
        /// The wrapped log.
        /// </summary>
        public object Details { get; set; }
    }

    /// <summary>
    /// State of the connect toolkit.
    /// </summary>
    public class TorritixConnectDetails
    {
        /// <summary>
        /// Last toolkit run.
        /// </summary>
        public DateTime ToolKitTimeStamp { get; set; }
    }

    /// <summary>
    /// Data a heartbeat is built from.
    /// </summary>
    public class HBRequestDetails
    {
        /// <summary>
        /// The device.
        /// </summary>
        public DeviceDetails DeviceDetails { get; set; }

        /// <summary>
        /// Whether the device is registered.
        /// </summary>
        public bool IsRegistered { get; set; }

        /// <summary>
        /// Alerts for the heartbeat.
        /// </summary>
        public List<AlertDetails> Alerts { get; set; }

        /// <summary>
        /// Antivirus scans.
        /// </summary>
        public List<ScanResult> SoftwareScanDetails { get; set; }

        /// <summary>
        /// Crashes and BSODs in the last 24 hours.
        /// </summary>
        public int ApplCrash { get; set; }

        /// <summary>
        /// Whether uploads are allowed.
        /// </summary>
        public bool UploadSetting { get; set; }

        /// <summary>
        /// Last change of the stored warranty.
        /// </summary>
        public DateTime LastQueriedEntitlementDate { get; set; }
    }

    /// <summary>
    /// Outcome of a heartbeat.
    /// </summary>
    public class HBResponseDetails
    {
        /// <summary>
        /// Whether the warranty must be fetched again.
        /// </summary>
        public bool CallWarranty { get; set; }

        /// <summary>
        /// Whether the heartbeat was accepted.
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Catalog checksums answered.
        /// </summary>
        public CheckSumHBResponse CheckSumHBResponse { get; set; }
    }

    /// <summary>
    /// Answer of the heartbeat service.
    /// </summary>
    public class HeartBeatResponse
    {
        /// <summary>
        /// Answer code, 10 on success.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Catalog checksums, if any.
        /// </summary>
        public CheckSumHBResponse Payload { get; set; }

        /// <summary>
        /// Last entitlement change, yyyy-MM-dd.
        /// </summary>
        public string EntitlementLastUpdatedDate { get; set; }
    }

    /// <summary>
    /// Catalog checksums answered by the heartbeat service.
    /// </summary>
    public class CheckSumHBResponse
    {
        /// <summary>
        /// Catalog entries.
        /// </summary>
        public List<CheckSumHBResponseDetails> CatalogList { get; set; }
    }

    /// <summary>
    /// One catalog entry.
    /// </summary>
    public class CheckSumHBResponseDetails
    {
        /// <summary>
        /// "*" or a WMI query choosing the devices.
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// Checksum of the catalog.
        /// </summary>
        public string CheckSum { get; set; }
    }

    /// <summary>
    /// Stored checksum.
    /// </summary>
    public class CheckSumDetails
    {
        /// <summary>
        /// Checksum.
        /// </summary>
        public string CheckSumValue { get; set; }

        /// <summary>
        /// Kind of checksum.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Time saved.
        /// </summary>
        public DateTime ModifiedTime { get; set; }
    }

    /// <summary>
    /// An alert reported in the heartbeat.
    /// </summary>
    public class AlertDetails
    {
        /// <summary>
        /// Trap id.
        /// </summary>
        public string TrapId { get; set; }

        /// <summary>
        /// Event id.
        /// </summary>
        public string EventId { get; set; }

        /// <summary>
        /// Hardware commodity.
        /// </summary>
        public string Commodity { get; set; }

        /// <summary>
        /// Source of the alert, such as DDV.
        /// </summary>
        public string EventSource { get; set; }

        /// <summary>
        /// Auto-case state, such as ENABLED.
        /// </summary>
        public string AutoCaseType { get; set; }

        /// <summary>
        /// Severity.
        /// </summary>
        public ESeverity Severity { get; set; }
    }

    /// <summary>
    /// An antivirus scan.
    /// </summary>
    public class ScanResult
    {
        /// <summary>
        /// Final result, such as COMPLETE.
        /// </summary>
        public string FinalResult { get; set; }

        /// <summary>
        /// Viruses found.
        /// </summary>
        public int VirusDetected { get; set; }

        /// <summary>
        /// Viruses removed.
        /// </summary>
        public int VirusDeleted { get; set; }

        /// <summary>
        /// Spyware found.
        /// </summary>
        public int SpywareDetected { get; set; }

        /// <summary>
        /// Spyware removed.
        /// </summary>
        public int SpywareDeleted { get; set; }
    }

    /// <summary>
    /// Subscription of the installed McAfee product.
    /// </summary>
    public class McAfeeSubscriptionDetails
    {
        /// <summary>
        /// Affiliate id.
        /// </summary>
        public string Affid { get; set; }

        /// <summary>
        /// Whether it has expired.
        /// </summary>
        public bool IsExpired { get; set; }

        /// <summary>
        /// Product name.
        /// </summary>
        public string ProductSuitName { get; set; }

        /// <summary>
        /// Whether it is a trial.
        /// </summary>
        public bool IsTrialVersion { get; set; }

        /// <summary>
        /// Package id.
        /// </summary>
        public string PackageId { get; set; }

        /// <summary>
        /// Days until expiry.
        /// </summary>
        public int ProductExpiryDays { get; set; }

        /// <summary>
        /// Days since expiry.
        /// </summary>
        public int ExpiredSince { get; set; }
    }

    /// <summary>
    /// An installed antivirus product.
    /// </summary>
    public class AntiVirusInformation
    {
        /// <summary>
        /// Whether it is a McAfee product.
        /// </summary>
        public bool IsMcAfeeAV { get; set; }
    }

    /// <summary>
    /// Stored warranty.
    /// </summary>
    public class WarrantyDetails
    {
        /// <summary>
        /// Entitlement status.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Last change.
        /// </summary>
        public DateTime ModifiedDate { get; set; }
    }

    /// <summary>
    /// Proxy settings of the device.
    /// </summary>
    public class ProxyDetails
    {
        /// <summary>
        /// Proxy address, empty for none.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Proxy port.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// User name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Password.
        /// </summary>
        public string Password { get; set; }
    }

    /// <summary>
    /// A running state of the application.
    /// </summary>
    public class AppState
    {
        /// <summary>
        /// Whether the service is busy.
        /// </summary>
        public bool IsServiceBusy { get; set; }

        /// <summary>
        /// Who started it.
        /// </summary>
        public ELaunchContext Context { get; set; }
    }

    /// <summary>
    /// Asset record of the device.
    /// </summary>
    public class AssetDetails
    {
        /// <summary>
        /// Ship date.
        /// </summary>
        public DateTime ShippedDate { get; set; }
    }
}
