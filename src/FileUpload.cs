/*
 * Uploads diagnostic packages, click-feed logs, debug logs, full system-info snapshots and client
 * add-on or antivirus details from the device to a backend upload service, and schedules the
 * periodic, heartbeat and retry jobs that drive those uploads. OnStartPlugin runs
 * OnFileUploadPluginStart on a background task, which resolves the collaborators and decrypts the
 * service URLs; until it finishes those fields are null. A public upload method checks the privacy
 * setting and has the package builder produce a zip. It then goes through UploadCollectionAsync or
 * UploadClickFeedDataAsync, then FetchDataAsync, FileUploadInfoAsync and UploadToServerAsync,
 * which posts the bytes with headers from CreateHeaderAsync. Results are stored through
 * SaveFileUploadDetails, and a failed one arms a daily job whose handler retries stored failures.
 * IsAnonymousUpload and DebugHeaderType are instance fields written just before a request and read
 * while its headers are built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.Plugin.FileUploads.DataStore;
using Torritix.SupportAssist.Client.RestFramework;
using Torritix.SupportAssist.Client.SecurityHelper;
using Torritix.SupportAssist.Client.ServiceRegistry;
using Torritix.SupportAssist.Client.Utilities;
using Torritix.SupportAssist.Client.Utilities.Contracts;
using Torritix.SupportAssist.Client.Utilities.KeyCodeConverters;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{

    /// <summary>
    /// Defines Class for Uploading File to SAAS Server.
    /// </summary>
    [PublishedInterface(typeof(IFileUpload))]
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    [Plugin("{54164536-ae16-404e-a2a2-7c655b81fa3b}", "FileUpload", Version = "1.0")]
    [Descriptor(Description = "FileUpload Plugin")]
    [Publisher(Name = "Torritix Inc.", Website = "https://torritix.com", Support = "SupportAssist Client")]
    [PluginRequires(Id = "{7c9e6679-7425-40de-944b-e07fc1f90ae7}", Version = "1.0")] // Dependency for Logger Dcf plugin.
    [PluginRequires(Id = "{2cf927b4-66b1-43e0-b519-ef47cd77ab05}", Version = "1.0")] // Dependency for Configuration Dcf plugin.
    [PluginRequires(Id = "{90fc112c-d4d6-48f7-8388-17bd13e16a38}", Version = "1.0")] // Dependency for DataStore Dcf plugin.
    [PluginRequires(Id = "{120ac668-64cc-4ff5-9531-ce66a31aaed4}", Version = "1.0")] // Dependency for RegistrationManager Dcf plugin.
    [PluginRequires(Id = "{07102f67-1231-47ea-81d1-e954ae73a8f9}", Version = "1.0")] // Dependency for Device Dcf plugin.
    public partial class FileUpload : IFileUpload
    {
        /// <summary>
        /// Policy Processor instance
        /// <exception cref="Exception">
        /// Throws exception of type class - System.Exception, Initialization of Policy Processor fails.
        /// </exception>
        /// </summary>
        public IPolicyManager PolicyProcessor => _pluginResolver.GetInternalPlugin(_agent, typeof(IPolicyManager)) as IPolicyManager;

        /// <summary>
        /// CentralDataStore Instance
        /// <exception cref="Exception">
        /// Throws exception of type class - System.Exception, Initialization of CentralDataStore fails.
        /// </exception>
        /// </summary>
        public ICentralDataStore CentralDataStore => _pluginResolver.GetInternalPlugin(_agent, typeof(ICentralDataStore)) as ICentralDataStore;

        /// <summary>
        /// MyAccount Instance
        /// <exception cref="Exception">
        /// Throws exception of type class - System.Exception, Initialization of MyAccount fails.
        /// </exception>
        /// </summary>
        public IMyAccount MyAccount => _pluginResolver.GetInternalPlugin(agent: _agent, typeof(IMyAccount)) as IMyAccount;

        /// <summary>
        /// RegistrationManager Instance
        /// <exception cref="Exception">
        /// Throws exception of type class - System.Exception, Initialization of RegistrationManager fails.
        /// </exception>
        /// </summary>
        public IRegistrationManager Registration => _pluginResolver.GetInternalPlugin(_agent, typeof(IRegistrationManager)) as IRegistrationManager;

        /// <summary>
        /// Scheduler Instance
        /// <exception cref="Exception">
        /// Throws an exception of type class - System.Exception, Initialization of Scheduler fails.
        /// </exception>
        /// </summary>
        public IScheduler Scheduler => _pluginResolver.GetInternalPlugin(_agent, typeof(IScheduler)) as IScheduler;

        #region Data Membership

        private readonly ILogger _logger = LogManager.GetLogger(typeof(FileUpload));
        private IApplicationUtility _applicationUtility;
        private IRestClient _restClient;
        private IHeartBeat _heartBeat;
        private ICertificateUtility _certificateUtility;
        /// <summary>
        /// Builds the zip packages; each Create call returns the zip path and batch id that the
        /// upload methods copy onto the result they store.
        /// </summary>
        private IUploadPackage _uploadPackage;
        /// <summary>
        /// Host agent, used to resolve plugins and to subscribe the scheduler events to handlers in
        /// this class.
        /// </summary>
        private readonly IAgent _agent;
        /// <summary>
        /// File name, inside the diagnostics folder, of the file deleted after a successful
        /// SODiagnostic alert upload.
        /// </summary>
        private const string DiagFile = "filtered_diagnostics.xml";
        /// <summary>
        /// Set in OnFileUploadPluginStart; every plugin property above resolves through it on each
        /// access, so those properties cannot be used before start has run.
        /// </summary>
        private IPluginResolver _pluginResolver;
        /// <summary>
        /// Supplies the key that decrypts the configured URL, and the anonymous keys chosen per
        /// upload type when no access token exists.
        /// </summary>
        private IFileUploadKeyProvider _fileUploadKeyProvider;
        private IUploadHelper _uploadHelper;
        /// <summary>
        /// Assigned near the end of OnFileUploadPluginStart, after the schedules are registered.
        /// </summary>
        private IRegistryUtility _registryUtility { get; set; }

        /// <summary>
        /// Base upload URL plus "/clickstream"; click-feed uploads post to it without any further
        /// path.
        /// </summary>
        private string FileUploadClickStreamUrl { get; set; }

        /// <summary>
        /// Decrypted base upload URL; FetchDataAsync appends a path segment chosen by the upload
        /// type.
        /// </summary>
        private string FileUploadCollectionUrl { get; set; }

        /// <summary>
        /// Base upload URL plus "/clientinfo", the target of the antivirus and add-on posts, which
        /// must first pass ValidateDomain.
        /// </summary>
        private string ClientInfoServicesUrl { get; set; }

        /// <summary>
        /// Written by UploadCollectionAsync and UploadClickFeedDataAsync right before
        /// FileUploadInfoAsync and read by CreateHeaderAsync to choose the AuthToken prefix, so the
        /// write must come before the headers are built.
        /// </summary>
        private bool IsAnonymousUpload { get; set; }

        /// <summary>
        /// Persisted upload records, read for batch de-duplication, retry selection, the periodic
        /// policy gate and the full sys-info reference.
        /// </summary>
        private IFileUploadDataAccess DataStore { get; set; }

        /// <summary>
        /// Debug-log category computed by DebugLogType in UploadDebugLogsAsync and sent as the
        /// DebugType header only on debug-log uploads.
        /// </summary>
        private string DebugHeaderType { get; set; }

        #endregion

        #region PluginDefaults
        /// <summary>
        /// Values returned by GetAgentPluginInfo; they repeat the Plugin attribute on the class,
        /// and PluginId must stay a parsable GUID string because GetAgentPluginInfo builds a Guid
        /// from it.
        /// </summary>
        private const string PluginName = "FileUpload";
        private const string PluginVersion = "1.0";
        private const string PluginId = "{54164536-ae16-404e-a2a2-7c655b81fa3b}";
        private const string PluginDesc = "FileUpload Plugin";
        private const string PluginApiVersion = "1.0";
        private const string PublisherCompany = "Torritix Inc.";
        private const string PublisherWebsite = "https://torritix.com";
        private const string PublisherSupport = "SupportAssist Client";
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of <c>FileUpload</c> type.
        /// </summary>
        /// <param name="agent">An <see cref="IAgent"/> instance.</param>
        public FileUpload(IAgent agent)
        {
            // Only the agent is stored here; every other dependency stays null until
            // OnFileUploadPluginStart resolves it.
            _agent = agent;
        }

        /// <summary>
        /// gets / sets agent plugin info type
        /// </summary>
        /// <returns>instance of agent plugin info</returns>
        public AgentPluginInfo GetAgentPluginInfo()
        {
            // new Guid(PluginId) throws FormatException if the constant is not a valid GUID
            // string, so a malformed id fails this call rather than start-up.
            return new AgentPluginInfo
            {
                PluginName = PluginName,
                PluginGuid = new Guid(PluginId),
                PluginVersion = PluginVersion,
                PluginDescription = PluginDesc,
                PluginApiVersion = PluginApiVersion
            };
        }

        #endregion

        /// <summary>
        /// Gets ServiceType of the Plugin
        /// </summary>
        /// <returns>EServiceType</returns>
        public async Task<EServiceType> GetServiceTypeAsync()
        {
            // Task.Run only wraps the constant FileUploads in a task; no I/O or lookup happens.
            return await Task.Run(() => EServiceType.FileUploads);
        }
        /// <summary>
        /// This method is an entry point for File Upload Plugin, which has the logic of OnPluginStart
        /// </summary>
        public void OnStartPlugin()
        {
            // Start-up runs on a thread-pool task that is not awaited, so this returns before
            // services are resolved, and an upload called right away may find the dependency
            // fields still null.
            Task.Run(() =>
            {
                OnFileUploadPluginStart();
            });
        }

        /// <summary>
        /// This method will be called once agent stop, will have the logic of what need to do if plugins need to stop.
        /// </summary>
        public void OnStopPlugin()
        {
            // Nothing is unregistered here; the scheduler jobs and event subscriptions made at
            // start stay in place.
            _logger.Info("Inside Plugin Stop : " + PluginName + " " + "Plugin Stopped");
        }

        #region File Uploading
        /// <summary>
        /// This method is used to upload click feed log file through the file upload service
        /// </summary>
        /// <returns>A <c>Task</c> method that uploads and return status of click feed upload</returns>
        public async Task<FusDetails> UploadPeriodicClickFeedAsync()
        {
            _logger.Info("Uploading Click feed log file for periodic");

            try
            {
                // ValidatePrivacy returns null when uploads are allowed and a ready failure result
                // otherwise, which is returned as is.
                FusDetails fusDetails = ValidatePrivacy();

                if (fusDetails != null)
                {
                    return fusDetails;
                }

                // The renewable-period policy gate applies only when there is no user access
                // token; with a token the click feed goes out without consulting the policy.
                if (string.IsNullOrEmpty(await MyAccount.GetAccessTokenAsync()))
                {
                    if (!await PolicyProcessor.CheckControlLogicAsync(ERenewablePeriodFlow.UploadClickFeedClickFeed))
                    {
                        _logger.Info("Either system is not in renewable period or Regular expression did not match.. Cannot upload click feed now");
                        return new FusDetails();
                    }
                }

                // true asks the package builder for the periodic click-feed variant;
                // UploadClickFeedAsync passes false.
                var package = _uploadPackage.CreateClickFeedPackage(true);
                if (string.IsNullOrEmpty(package.ZipFile))
                {
                    _logger.Error("Zip file name is empty, during periodic click feed upload");
                    return new FusDetails();
                }
                FusDetails result = await UploadClickFeedDataAsync(package.ZipFile, EUploadType.Periodic);

                if (result.Status)
                {
                    // Local click, navigation and service data is deleted only after a successful
                    // upload, so a failed run leaves it in place for the next package.
                    DeleteClickFeedFiles();
                }
                result.FileName = package.ZipFile;
                result.BatchId = package.BatchId;
                result.SourceType = EScanSource.SupportAssist;
                result.UploadType = EUploadType.Periodic;
                result.FileType = EUploadFileType.ClickFeed;
                result.UploadStatus = result.Status ? EUploadStatus.Success : EUploadStatus.Fail;
                // A failed result also registers the daily retry job inside SaveFileUploadDetails,
                // and the record's FileType ClickFeed routes that retry back through
                // UploadClickFeedDataAsync.
                SaveFileUploadDetails(result);
                return result;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occurred during periodic click feed upload async : {ex.Message}");
            }
            // Reached only after an exception; the default result carries no file name and is not
            // stored.
            return new FusDetails();
        }

        /// <summary>
        /// This method is used to upload click feed log file through the file upload service
        /// </summary>
        /// <param name="uploadType">Flaog which identifies type of upload and wheather to check renewable period or not</param>
        /// <returns>A <c>Task</c> method that uploads and return status of click feed upload</returns>
        public async Task<FusDetails> UploadClickFeedAsync(EUploadType uploadType)
        {
            _logger.Info($"Uploading Click feed log file for {uploadType}");
            try
            {
                FusDetails fusDetails = ValidatePrivacy();

                if (fusDetails != null)
                {
                    return fusDetails;
                }

                // Unlike the periodic path there is no access-token or policy check; the caller's
                // uploadType is passed through and also recorded on the result.
                var package = _uploadPackage.CreateClickFeedPackage(false);
                if (string.IsNullOrEmpty(package.ZipFile))
                {
                    _logger.Error("Zip file name is empty, during Regular click feed upload");
                    return new FusDetails();
                }
                // uploadType picks the click-stream UploadType string in UploadClickFeedDataAsync:
                // Periodic, User and Regular are mapped, and any other value leaves it unset.
                FusDetails result = await UploadClickFeedDataAsync(package.ZipFile, uploadType);

                if (result.Status)
                {
                    DeleteClickFeedFiles();
                }
                result.FileName = package.ZipFile;
                result.BatchId = package.BatchId;
                result.SourceType = EScanSource.SupportAssist;
                result.UploadType = uploadType;
                result.FileType = EUploadFileType.ClickFeed;
                result.UploadStatus = result.Status ? EUploadStatus.Success : EUploadStatus.Fail;
                SaveFileUploadDetails(result);
                return result;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occurred during upload Regular click feed async : {ex.Message}");
            }
            return new FusDetails();
        }

        /// <summary>
        /// This method is used to Upload User Collection
        /// </summary>
        /// <param name="paths">The logtypes that need to be collected</param>
        /// <returns>A <c>Task</c> method that uploads and return status of user logs.</returns>
        public async Task<FusDetails> UploadUserCollectionAsync(List<string> paths)
        {
            _logger.Info("Uploading user log file");

            try
            {
                FusDetails fusDetails = ValidatePrivacy();

                if (fusDetails != null)
                {
                    return fusDetails;
                }

                // paths choose which logs go into the manual package.
                var package = _uploadPackage.CreateManualPackage(paths);
                if (string.IsNullOrEmpty(package.ZipFile))
                {
                    _logger.Error("Zip file name is empty, during user manual collection upload");
                    // This method reports failures with ErrorNumber and Description filled in,
                    // unlike the periodic paths, which return a bare FusDetails.
                    return new FusDetails { Status = false, ErrorNumber = Convert.ToInt32(ErrorStatus.FileUploadFailed).ToString(), Description = "File upload failed." };
                }

                var result = await UploadCollectionAsync(package.ZipFile, EUploadType.User);

                // TimeAndParameterValidationFailed is what UploadCollectionAsync returns for a
                // missing, empty or over-5 MB zip; such a result is returned without being stored,
                // so it arms no retry.
                if (result.ErrorNumber == Convert.ToInt32(ErrorStatus.TimeAndParameterValidationFailed).ToString())
                {
                    return result;
                }

                if (result?.Status == false)
                {
                    // StatusCode "26" is set only by UploadToServerAsync from the server response;
                    // it is returned unsaved, so a file the server rejects this way is not queued
                    // for the daily retry.
                    if (result?.StatusCode == "26")
                    {
                        _logger.Error("Error occurred during upload user manual collection async:{Code:26 Reason:Invalid File,Message:Precondition Failed}");
                        return result;
                    }
                }

                result.FileName = package.ZipFile;
                result.BatchId = package.BatchId;
                result.SourceType = EScanSource.SupportAssist;
                result.UploadType = EUploadType.User;
                result.FileType = EUploadFileType.UserCollection;
                result.UploadStatus = result.Status ? EUploadStatus.Success : EUploadStatus.Fail;
                // Saving before overwriting ErrorNumber means the stored record keeps the server's
                // fields while the caller gets the generic FileUploadFailed code and "Upload
                // Failed".
                SaveFileUploadDetails(result);

                if (!result.Status)
                {
                    result.ErrorNumber = Convert.ToInt32(ErrorStatus.FileUploadFailed).ToString();
                    result.Description = "Upload Failed";
                }
                return result;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occurred during upload user manual collection async : {ex.Message}");
            }
            return new FusDetails { Status = false, ErrorNumber = Convert.ToInt32(ErrorStatus.FileUploadFailed).ToString(), Description = "File upload failed." };
        }

        /// <summary>
        /// This method is used to upload Collection
        /// </summary>
        /// <returns>A <c>Task</c> method that uploads and return status of periodic  logs.</returns>

        public async Task<FusDetails> UploadPeriodicCollectionAsync()
        {
            _logger.Info("Uploading log file for periodic");

            try
            {
                FusDetails fusDetails = ValidatePrivacy();

                if (fusDetails != null)
                {
                    return fusDetails;
                }

                // The policy gate is skipped while no upload has ever been recorded, so the first
                // periodic upload on a device goes out even without a token. E.g. 0 stored records
                // gives no check; 3 records and an empty token leave it to CheckControlLogicAsync.
                if (DataStore.GetFileUploadDetails().Count > 0)
                {
                    if (string.IsNullOrEmpty(await MyAccount.GetAccessTokenAsync()))
                    {
                        if (!await PolicyProcessor.CheckControlLogicAsync(ERenewablePeriodFlow.UploadCollectionPeriodic))
                        {
                            _logger.Info("Either system is not in renewable period or Regular expression did not match.. Cannot upload now");
                            return new FusDetails();
                        }
                    }
                }
                // true selects the periodic collection package; UploadCollectionsAsync passes
                // false for the regular one.
                var package = _uploadPackage.CreateUploadPackage(true);
                if (string.IsNullOrEmpty(package.ZipFile))
                {
                    _logger.Error("Zip file name is empty, during periodic collection upload");
                    return new FusDetails();
                }
                var result = await UploadCollectionAsync(package.ZipFile, EUploadType.Periodic);

                if (result.ErrorNumber == Convert.ToInt32(ErrorStatus.TimeAndParameterValidationFailed).ToString())
                {
                    return result;
                }

                result.FileName = package.ZipFile;
                result.BatchId = package.BatchId;
                result.SourceType = EScanSource.SupportAssist;
                result.UploadType = EUploadType.Periodic;
                // Periodic collections are recorded with FileType ManualCollection, so
                // UploadFailedCollections retries them through UploadCollectionAsync with the
                // stored Periodic type.
                result.FileType = EUploadFileType.ManualCollection;
                result.UploadStatus = result.Status ? EUploadStatus.Success : EUploadStatus.Fail;
                SaveFileUploadDetails(result);
                return result;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occurred during upload periodic collection async : {ex.Message}");
            }
            return new FusDetails();
        }

        /// <summary>
        /// This method is used to upload Collection for OOBE
        /// </summary>
        /// <returns>A <c>Task</c> method that uploads and return status of collection</returns>
        public async Task<bool> UploadOobeCollectionsAsync()
        {
            _logger.Info("Uploading OOBE data");

            try
            {
                FusDetails fusDetails = ValidatePrivacy();

                if (fusDetails != null)
                {
                    // A privacy refusal becomes plain false here; the caller gets no error number
                    // or description.
                    return false;
                }

                var package = _uploadPackage.CreateUploadPackageForOobe();
                if (string.IsNullOrEmpty(package.ZipFile))
                {
                    _logger.Error("Zip file name is empty, during regular collection upload");
                    return false;
                }
                // The OOBE result is not passed to SaveFileUploadDetails, so a failed OOBE upload
                // is neither recorded nor retried by the daily job.
                FusDetails result = await UploadCollectionAsync(package.ZipFile, EUploadType.Oobe);

                return result.Status;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occurred during upload OOBE : {ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// This method is used to upload Collection
        /// </summary>
        /// <param name="uploadType">upload type</param>
        /// <returns>A <c>Task</c> method that uploads and return status of collection</returns>
        public async Task<FusDetails> UploadCollectionsAsync(EUploadType uploadType)
        {
            _logger.Info($"Uploading collection log file for {uploadType}");

            try
            {
                FusDetails fusDetails = ValidatePrivacy();

                if (fusDetails != null)
                {
                    return fusDetails;
                }

                // SwitchboardDDV first regenerates the DDV summary file and is then treated as
                // Regular for packaging, the UploadType header and the stored record.
                if (uploadType == EUploadType.SwitchboardDDV)
                {
                    uploadType = EUploadType.Regular;
                    _applicationUtility.GenerateDDVSummaryFileimmediately();
                }

                PackageResponse package;
                // Optimization gets its own package and later maps to the autofix upload type;
                // every other value uses the non-periodic collection package.
                if (uploadType == EUploadType.Optimization)
                {
                    package = _uploadPackage.CreateOptimizationPackage();
                }
                else
                {
                    package = _uploadPackage.CreateUploadPackage(false);
                }

                if (string.IsNullOrEmpty(package.ZipFile))
                {
                    _logger.Error("Zip file name is empty, during regular collection upload");
                    return new FusDetails { Status = false, ErrorNumber = Convert.ToInt32(ErrorStatus.FileUploadFailed).ToString(), Description = "File upload failed." };
                }

                var result = await UploadCollectionAsync(package.ZipFile, uploadType);
                // The size-failure result goes back to the caller unsaved, keeping its "File Size
                // Exceeded." description.
                if (result.ErrorNumber == Convert.ToInt32(ErrorStatus.TimeAndParameterValidationFailed).ToString())
                {
                    return result;
                }

                result.FileName = package.ZipFile;
                result.BatchId = package.BatchId;
                result.SourceType = EScanSource.SupportAssist;
                result.UploadType = uploadType;
                result.FileType = EUploadFileType.ManualCollection;
                result.UploadStatus = result.Status ? EUploadStatus.Success : EUploadStatus.Fail;
                // Failures are stored (arming the retry) before ErrorNumber and Description are
                // replaced, so the caller sees FileUploadFailed while the record keeps the server
                // fields.
                SaveFileUploadDetails(result);

                if (!result.Status)
                {
                    result.ErrorNumber = Convert.ToInt32(ErrorStatus.FileUploadFailed).ToString();
                    result.Description = "Upload Failed";
                }
                return result;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occurred during upload regular collection async : {ex.Message}");
            }
            return new FusDetails { Status = false, ErrorNumber = Convert.ToInt32(ErrorStatus.FileUploadFailed).ToString(), Description = "File upload failed." };
        }

        /// <summary>
        /// Picks one header category for a debug upload by testing rules in a fixed order and
        /// returning the first match, so the order sets the priority. The package's eSupport flag
        /// beats every list check. E.g. a list holding one registration-failure request and one
        /// TpmLogs request gives RegistrationFailure; a list whose entries set no flag and have
        /// only types outside these checks gives an empty string.
        /// </summary>
        private static string DebugLogType(List<DebugLogsRequest> DebugLogs, bool isESupportLog)
        {
            if (isESupportLog)
            {
                return EDebugLogHeaderType.AutoDep.ToString();

            }
            else if (DebugLogs.Any(x => x.IsRegistrationFailure))
            {
                return EDebugLogHeaderType.RegistrationFailure.ToString();
            }
            else if (DebugLogs.Any(x => x.IsSiteConfigCallFailed))
            {
                return EDebugLogHeaderType.SiteConfigCallFailed.ToString();
            }
            else if (DebugLogs.Any(x => x.DebugLogType == EDebugLogType.TorritixDataVaultLogs))
            {
                return EDebugLogHeaderType.Ddv.ToString();
            }
            else if (DebugLogs.Any(x => x.DebugLogType == EDebugLogType.DataVaultCrashDump))
            {
                return EDebugLogHeaderType.DdvCrashDump.ToString();
            }
            else if (DebugLogs.Any(x => x.DebugLogType == EDebugLogType.DataVaultMSIExecution))
            {
                return EDebugLogHeaderType.DdvMsiExec.ToString();
            }
            else if (DebugLogs.Any(x => x.DebugLogType == EDebugLogType.ESupportExecution))
            {
                return EDebugLogHeaderType.DdvESupport.ToString();
            }
            else if (DebugLogs.Any(x => x.DebugLogType == EDebugLogType.DownloadManager))
            {
                return EDebugLogHeaderType.DesktopSettingUtilityLogs.ToString();
            }
            else if (DebugLogs.Any(x => x.DebugLogType == EDebugLogType.PredictiveFailureProactiveEngine))
            {
                return EDebugLogHeaderType.EpsaLogs.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// This method is used to Upload Debug Logs
        /// </summary>
        /// <param name="DebugLogs">List of Debug Logs selected by the User through UI</param>
        /// <returns>A <c>Task</c> method that uploads and return status of Debug logs.</returns>
        public async Task<FusDetails> UploadDebugLogsAsync(List<DebugLogsRequest> DebugLogs)
        {
            try
            {
                FusDetails fusDetails = ValidatePrivacy();

                if (fusDetails != null)
                {
                    return fusDetails;
                }

                // The category is stored on the instance before the zip check because
                // CreateHeaderAsync reads DebugHeaderType later in the same call chain instead of
                // receiving it as an argument.
                var package = _uploadPackage.CreateDebugLogPackage(DebugLogs);
                DebugHeaderType = DebugLogType(DebugLogs, package.IseSupportDebugUpload);
                if (string.IsNullOrEmpty(package.ZipFile))
                {
                    _logger.Error("Zip file name is empty, during debug logs upload");
                    return new FusDetails();
                }
                // DebugLogs skips the anonymous registration step in UploadCollectionAsync and
                // posts to the "/logs" path.
                var result = await UploadCollectionAsync(package.ZipFile, EUploadType.DebugLogs);
                if (result.ErrorNumber == Convert.ToInt32(ErrorStatus.TimeAndParameterValidationFailed).ToString())
                {
                    return result;
                }

                result.FileName = package.ZipFile;
                result.BatchId = package.BatchId;
                result.SourceType = EScanSource.SupportAssist;
                result.UploadType = EUploadType.DebugLogs;
                result.FileType = EUploadFileType.DebugLogs;
                result.UploadStatus = result.Status ? EUploadStatus.Success : EUploadStatus.Fail;
                // Only uploads that received an id are stored, so a failed debug upload never
                // reaches SaveFileUploadDetails and never arms the retry job.
                if (!string.IsNullOrEmpty(result.FusId))
                {
                    SaveFileUploadDetails(result);
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occurred during upload DUP logs async : {ex.Message}");
            }
            return new FusDetails { Status = false, ErrorNumber = Convert.ToInt32(ErrorStatus.FileUploadFailed).ToString(), Description = "File upload failed." };
        }

        /// <summary>
        /// This method is used to upload Alert files
        /// </summary>
        /// <param name="batchId">alert batch id</param>
        /// <param name="source">event source</param>
        /// <param name="diagFileName">diag file name</param>
        /// <param name="isDDVArchive">DDV archive</param>
        /// <returns>A <c>Task</c> method that uploads and return result of alert file upload.</returns>
        public async Task<FusDetails> UploadAlertFilesAsync(string batchId, EEventSource source, string diagFileName, bool isDDVArchive = false)
        {
            _logger.Info("Uploading alert file");

            try
            {
                // A batch id that already has a stored record is not repackaged: a record with a
                // FusId is returned as stored, and one without is sent again from its saved file
                // name.
                if (!string.IsNullOrEmpty(batchId))
                {
                    var uploadDetails = DataStore.GetFileUploadDetails().Where(x => x.BatchId == batchId);
                    if (uploadDetails.Any())
                    {
                        _logger.Info("upload details are already exists for alert file, batch id : " + batchId);
                        // Only the first matching record is used when several share the batch id.
                        var existingUploadDetails = uploadDetails.FirstOrDefault();
                        if (!string.IsNullOrEmpty(existingUploadDetails?.FusId))
                        {
                            return existingUploadDetails;
                        }

                        return await ProcessAlertFileUploadAsync(existingUploadDetails.FileName, existingUploadDetails.BatchId, source);
                    }
                }

                // Only Ddv, DdvSilent and SODiagnostic build a package; any other source keeps
                // this newly constructed PackageResponse, and unless its constructor fills ZipFile
                // the check below ends the call.
                var package = new PackageResponse();
                switch (source)
                {
                    case EEventSource.Ddv:
                    case EEventSource.DdvSilent:
                        package = _uploadPackage.CreateDDVPackage(diagFileName, string.Empty, isDDVArchive);
                        break;
                    case EEventSource.SODiagnostic:
                        package = _uploadPackage.CreateDiagnosticPackage();
                        break;
                }

                // An empty ZipFile means the package builder produced nothing; the call returns an
                // empty result and nothing is stored.
                if (string.IsNullOrEmpty(package.ZipFile))
                {
                    _logger.Error("Zip file name is empty, during Alert file upload");
                    return new FusDetails();
                }
                return await ProcessAlertFileUploadAsync(package.ZipFile, package.BatchId, source);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occurred during upload collection async : {ex.Message}");
            }
            return new FusDetails();
        }

        /// <summary>
        /// Uploads an alert zip as a User upload and stores the outcome. The do-while retries
        /// immediately, with no delay, making at most three attempts and stopping at the first
        /// success: success at once is one call, fail-fail-success is three, and three failures
        /// keep the last failed result. Every attempt repeats the size check and anonymous
        /// registration inside UploadCollectionAsync.
        /// </summary>
        private async Task<FusDetails> ProcessAlertFileUploadAsync(string fileName, string batchId, EEventSource source)
        {
            int retryCount = 3;
            FusDetails result;
            do
            {
                result = await UploadCollectionAsync(fileName, EUploadType.User);
                retryCount--;
            }
            while (!result.Status && retryCount > 0);

            // An oversize or empty file fails the same way on all three attempts and is then
            // returned unsaved.
            if (result.ErrorNumber == Convert.ToInt32(ErrorStatus.TimeAndParameterValidationFailed).ToString())
            {
                return result;
            }
            result.FileName = fileName;
            result.BatchId = batchId;
            result.SourceType = EScanSource.SupportAssist;
            result.UploadType = EUploadType.User;
            // Alert uploads are recorded as ManualCollection, so a stored failure is retried
            // through UploadCollectionAsync with the User type.
            result.FileType = EUploadFileType.ManualCollection;
            result.UploadStatus = result.Status ? EUploadStatus.Success : EUploadStatus.Fail;

            // After a successful SODiagnostic upload the filtered diagnostics file is deleted from
            // the diagnostics folder under ProgramDataDir; after a failure it stays in place.
            if (source == EEventSource.SODiagnostic && !string.IsNullOrEmpty(result.FusId))
            {
                var installDetails = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                var diagfileDirectory = Path.Combine(FolderPath.GetFolderPath(EFeaurePath.DiagFilePath, installDetails.ProgramDataDir), DiagFile);
                if (!string.IsNullOrEmpty(diagfileDirectory))
                {
                    FileUtility.DeleteFile(diagfileDirectory);
                }
            }
            // Stored on every outcome except the size failure, so a failed alert upload arms the
            // daily retry job and can also be found again by batch id.
            SaveFileUploadDetails(result);
            return result;
        }

        /// <summary>
        /// This method is used to upload client info
        /// </summary>
        /// <returns>A <c>Task</c> method that uploads and return status of collection</returns>
        public async Task<ClientInfoServiceDetails> UploadDPPAntiVirusClientInfoAsync()
        {
            _logger.Debug("Processing DPP Response to the Azure Backend Client Info Api");

            try
            {
                var clientInfoWbService = new ClientInfoServiceDetails();
                // The client-info URL must pass certificate domain validation before any device
                // data is read; otherwise an empty result is returned.
                if (!_certificateUtility.ValidateDomain(ClientInfoServicesUrl))
                {
                    _logger.Debug("Invalid Domain for sending information Client info Service Rest API");
                    return clientInfoWbService;
                }

                var deviceDetails = await CentralDataStore.GetDeviceDetailsAsync();
                // Without a service tag there is no value for the DeviceID headers, so nothing is
                // sent.
                if (deviceDetails == null || string.IsNullOrWhiteSpace(deviceDetails.ServiceTag))
                {
                    return clientInfoWbService;
                }

                // The ClientInfo is wrapped as the Data member of an anonymous object, so the
                // posted body has a single Data member holding it.
                var clientInfoRequest = CreateClientInfo(deviceDetails);
                var messageBody = new
                {
                    Data = clientInfoRequest
                };
                var installDetails = await CentralDataStore.GetInstallDetailsAsync();
                // The API key depends on the installed build and reaches the AuthToken header as
                // "API-" followed by the key in CreateClientinfoHeaderAsync.
                var api_key = _fileUploadKeyProvider.GetClientInfoServiceProviderKey(installDetails?.Build);
                var responseHeaders = await CreateClientinfoHeaderAsync(api_key, deviceDetails, EClientInfoUploadReason.DPP);
                var projectType = CentralDataStore.GetSubClientTypeAsync().GetAsyncResult();
                // ClientVersion, SubClientType and DeviceID are already in the main header set;
                // they are passed again as the rest client's additional headers.
                var additionalHeaders = new Dictionary<string, string>
                {
                    { "ClientVersion", installDetails?.Version },
                    { "SubClientType", projectType.ToString().ToUpperInvariant() },
                    { "DeviceID", deviceDetails.ServiceTag }
                };
                // The out value from PerformAction is discarded; only the typed response body
                // decides what is reported.
                var response = _restClient.PerformAction<object, ClientInfoResponse>(EHttpRestVerb.Post, ClientInfoServicesUrl, responseHeaders, messageBody, additionalHeaders, out _);
                // A null response returns the result with no message or code, the same shape as
                // the early exits above.
                if (response != null)
                {
                    clientInfoWbService.ResponseMessage = response.Message;
                    clientInfoWbService.ResponseStatusCode = response.Code;
                    _logger.Info($"Client DPP Info Data Upload Response Code: {response.Code} with following message: {response.Message}");
                }
                else
                {
                    _logger.Info("Client DPP Info Data Upload Response is null");
                }
                return clientInfoWbService;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occurred during failure uploads {ex.Message}");
            }
            return new ClientInfoServiceDetails();
        }

        /// <summary>
        /// This method uploads the client add on information to the Azure Backend Api
        /// </summary>
        /// <param name="addOnDetails">Add-on details to upload</param>
        /// <param name="uploadReason">Reason for uploading the client info</param>
        /// <returns>A <c>Task</c> method that uploads and return status of collection</returns>
        public async Task<ClientInfoServiceDetails> UploadAddOnInfoAsync(List<AddOnDetails> addOnDetails, EClientInfoUploadReason uploadReason = EClientInfoUploadReason.Periodic)
        {
            try
            {
                // This method does not call ValidatePrivacy; the UploadAddOn feature state is its
                // only gate before the domain check.
                var isEnabled = PolicyProcessor.GetFeatureStateAsync(EFeatureName.UploadAddOn, ELaunchContext.Agent, null).GetAsyncResult();
                if (!isEnabled)
                {
                    _logger.Info("Upload AddOn feature is not enabled in configuration file");
                    return new ClientInfoServiceDetails();
                }
                _logger.Info("Processing Addon Response to the Azure Backend Client Info Api");
                if (!_certificateUtility.ValidateDomain(ClientInfoServicesUrl))
                {
                    _logger.Info("Invalid Domain for sending information Client info Service Rest API during Upload AddOn InfoAsync");
                    return new ClientInfoServiceDetails();
                }

                var deviceDetails = await CentralDataStore.GetDeviceDetailsAsync();
                if (deviceDetails == null || string.IsNullOrWhiteSpace(deviceDetails.ServiceTag))
                {
                    _logger.Info("DeviceDetails or ServiceTag is empty during Upload AddOn InfoAsync");
                    return new ClientInfoServiceDetails();
                }

                var clientInfoWbService = new ClientInfoServiceDetails();

                // Unlike the antivirus upload, the body carries the caller's add-on list and no AV
                // details; CollectionDate is the current time converted to UTC.
                var clientInfoRequest = new ClientInfo
                {
                    Servicetag = deviceDetails.ServiceTag,
                    CollectionDate = DateTime.Now.ToUniversalTime(),
                    CustomAddOn = addOnDetails
                };

                var messageBody = new
                {
                    Data = clientInfoRequest
                };
                // The full request body, including every add-on entry, is written to the debug log
                // before sending.
                _logger.Debug("Addon File Upload Request :\n " + JsonSerializer.Serialize(messageBody, JsonSerializerOptionsUtility.JsonSerializeOptions()));

                var installDetails = await CentralDataStore.GetInstallDetailsAsync();
                var api_key = _fileUploadKeyProvider.GetClientInfoServiceProviderKey(installDetails?.Build);
                // uploadReason becomes the UploadReason header; callers that omit it send
                // Periodic.
                var responseHeaders = await CreateClientinfoHeaderAsync(api_key, deviceDetails, uploadReason);
                var projectType = CentralDataStore.GetSubClientTypeAsync().GetAsyncResult();
                var additionalHeaders = new Dictionary<string, string>
                {
                    { "ClientVersion", installDetails?.Version },
                    { "SubClientType", projectType.ToString().ToUpperInvariant() },
                    { "DeviceID", deviceDetails.ServiceTag }
                };
                // Same request shape as the antivirus upload: main headers, Data-wrapped body and
                // the repeated additional headers.
                var response = _restClient.PerformAction<object, ClientInfoResponse>(EHttpRestVerb.Post, ClientInfoServicesUrl, responseHeaders, messageBody, additionalHeaders, out _);
                if (response != null)
                {
                    clientInfoWbService.ResponseMessage = response.Message;
                    clientInfoWbService.ResponseStatusCode = response.Code;
                    _logger.Info($"Client addon Info Data Upload Response Code: {response.Code} with following message: {response.Message}");
                }
                else
                {
                    _logger.Info("Client addon Info Data Upload Response is null");
                }
                return clientInfoWbService;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occurred during failure uploads {ex.Message}");
            }
            return new ClientInfoServiceDetails();
        }


        #region EventHandlers

        /// <summary>
        /// Event handler which uploads File if the File got failed previously while uploading
        /// </summary>
        /// <param name="sender">The object which raises event.</param>
        /// <param name="e">The event argument for event</param>
        private void UploadFailedCollections(object sender, EventManagerArgs e)
        {
            try
            {
                _logger.Info("Uploading failed collection");
                // The retry job is removed first; it is registered again below only if some
                // failure remains, so once every stored failure succeeds the daily job stops.
                Scheduler.UnRegisterAsync("UploadFailedCollections").ConfigureAwait(false).GetAwaiter().GetResult();
                // Only failed records with no FusId whose last change is more than 24 hours old
                // are retried now. E.g. a record modified 30 hours ago is retried, while one
                // modified 10 hours ago is skipped but still sets retryNeeded.
                var uploadData = DataStore.GetFileUploadDetails().Where(x => x.UploadStatus == EUploadStatus.Fail && string.IsNullOrEmpty(x.FusId) && x.ModifiedDate.AddHours(24) < DateTime.Now);
                // Failures too new for this run keep the retry job for a later run.
                bool retryNeeded = DataStore.GetFileUploadDetails().Any(x => x.UploadStatus == EUploadStatus.Fail && string.IsNullOrEmpty(x.FusId) && x.ModifiedDate.AddHours(24) >= DateTime.Now);
                foreach (var filedetails in uploadData)
                {
                    FusDetails result;
                    // Click-feed records go back through the click-feed path and everything else
                    // through UploadCollectionAsync with the stored type; neither repackages, so
                    // if the zip at FileName is gone the empty-bytes or size check fails it again.
                    if (filedetails.FileType == EUploadFileType.ClickFeed)
                    {
                        result = UploadClickFeedDataAsync(filedetails.FileName, filedetails.UploadType).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    else
                    {
                        result = UploadCollectionAsync(filedetails.FileName, filedetails.UploadType).ConfigureAwait(false).GetAwaiter().GetResult();
                    }

                    // Server fields are copied onto the stored record, so a success records the
                    // FusId that keeps it out of the next selection.
                    filedetails.FusId = result.FusId;
                    filedetails.StatusCode = result.StatusCode;
                    filedetails.Message = result.Message;
                    filedetails.Status = result.Status;
                    if (result.Status)
                    {
                        filedetails.UploadStatus = EUploadStatus.Success;
                    }
                    else
                    {
                        retryNeeded = true;
                    }
                    // Saving through DataStore directly skips SaveFileUploadDetails, so a failed
                    // retry does not register the job once per record; retryNeeded does that once
                    // after the loop.
                    DataStore.SaveFileUploadDetails(filedetails);
                }
                if (retryNeeded)
                {
                    ScheduleWhenRetryFailure();
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occurred during failure uploads {ex.Message}");
            }
        }

        /// <summary>
        /// Arms the daily UploadFailedCollections job at a fixed interval of 24 * 60 = 1440
        /// minutes. The handler is unregistered before being registered again, so repeated calls do
        /// not stack subscriptions if the agent adds one per registration.
        /// </summary>
        private void ScheduleWhenRetryFailure()
        {
            var schedulerConfiguration = new SchedulerConfiguration
            {
                PrimaryTriggerCondition = PrimaryTriggerCondition.DefaultFixedIntervalSchedule,
                TimeIntervalInMinutes = 24 * 60 //Daily repeating
            };

            Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, "UploadFailedCollections", 0).ConfigureAwait(false).GetAwaiter().GetResult();
            _agent.UnregisterForEvent("UploadFailedCollections", UploadFailedCollections);
            _agent.RegisterForEvent("UploadFailedCollections", UploadFailedCollections);
        }
        #endregion

        #region Helpers
        /// <summary>
        ///  Saves FileUploadDetails to datastore
        /// </summary>
        /// <param name="result">Result which should be saved to datastore</param>
        private void SaveFileUploadDetails(FusDetails result)
        {
            // Any failed result re-arms the same daily job as ScheduleWhenRetryFailure before the
            // record is stored; successful results are only stored.
            if (!result.Status)
            {
                var schedulerConfiguration = new SchedulerConfiguration
                {
                    PrimaryTriggerCondition = PrimaryTriggerCondition.DefaultFixedIntervalSchedule,
                    TimeIntervalInMinutes = 24 * 60 //Daily repeating
                };
                Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, "UploadFailedCollections", 0).ConfigureAwait(false).GetAwaiter().GetResult();
                _agent.UnregisterForEvent("UploadFailedCollections", UploadFailedCollections);
                _agent.RegisterForEvent("UploadFailedCollections", UploadFailedCollections);
            }
            // Every result reaching here is stored, success or failure; UploadFailedCollections
            // later picks out the failed ones that have no FusId.
            DataStore.SaveFileUploadDetails(result);
        }

        /// <summary>
        ///  Create headers for client info request
        /// </summary>
        /// <param name="api_key">Key used to validate the request</param>
        /// <param name="deviceDetails"> DeviceDetails instance </param>
        /// <param name="uploadReason">Reason for uploading the client info</param>
        /// <returns>returns Request headers</returns>
        private async Task<Dictionary<string, string>> CreateClientinfoHeaderAsync(string api_key,
            DeviceDetails deviceDetails, EClientInfoUploadReason uploadReason)
        {
            // Install details and the sub-client type are fetched again here, independently of the
            // values the caller already read.
            var installDetails = await CentralDataStore.GetInstallDetailsAsync();
            var projectType = CentralDataStore.GetSubClientTypeAsync().GetAsyncResult();
            // AuthToken here is always "API-" followed by the key, unlike file uploads, where
            // UploadHelper chooses the prefix from IsAnonymousUpload; DeviceIDType marks DeviceID
            // as a service tag.
            var headers = new Dictionary<string, string>
            {
                { "AuthToken","API-"+ api_key },
                { "DeviceID", deviceDetails.ServiceTag},
                { "DeviceIDType", FileUploadConstant.ServiceTag },
                { "UploadType", FileUploadConstant.FileUploadTypeClientInfo },
                { "ClientVersion", installDetails.Version },
                { "SubClientType", projectType.ToString().ToUpperInvariant() },
                { "UploadReason", uploadReason.ToString() }
            };
            return headers;
        }

        /// <summary>
        /// Create instance of ClientInfo
        /// </summary>
        /// <param name="deviceDetails">instance of DeviceDetails</param>
        /// <returns>returns ClientInfo instance</returns>
        private ClientInfo CreateClientInfo(DeviceDetails deviceDetails)
        {
            // AV details are gathered synchronously inside GetAVDetails; an empty list from a
            // failed lookup is still sent.
            var clientInfoRequest = new ClientInfo
            {
                AVDetails = GetAVDetails(),
                Servicetag = deviceDetails.ServiceTag,
                CollectionDate = DateTime.Now.ToUniversalTime(),
            };
            return clientInfoRequest;
        }
        /// <summary>
        /// Gets antivirus information to collect AV details
        /// </summary>
        /// <returns> returns list of AV details </returns>
        private List<AVDetails> GetAVDetails()
        {
            // Returns one entry built from the subscription record, or an empty list if reading or
            // building it throws, because the Add is the last step in the try.
            var avDetails = new List<AVDetails>();
            try
            {
                _logger.Info("Fetching the antivirus information");
                var mcafeeSubscription = CentralDataStore.GetMcAfeeAntiVirusInstalledDataAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                var allAvData = CentralDataStore.GetAllAntiVirusInstalledInformationAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                var foundAllVirus = false;
                if (allAvData != null && allAvData.Count > 0)
                {
                    // The entry's vendor flag is true when at least one installed-antivirus record
                    // carries the matching flag; a null or empty list leaves it false.
                    var found = allAvData.FindAll(s => s.IsMcAfeeAV);
                    if (found.Count >= 1)
                    {
                        foundAllVirus = true;
                    }
                }

                // Status fields are encoded as integers: ProductStatus is 1 when not expired and 0
                // when expired, Trial is 0 for a trial and 1 otherwise, and VirusUptodate is the
                // negation of IsExpired. DaysLeft uses ProductExpiryDays when it is zero or more
                // and ExpiredSince otherwise, e.g. 12 gives 12 and -3 gives the ExpiredSince
                // value; a non-numeric ProductExpiryDays makes Convert.ToInt32 throw and the list
                // comes back empty.
                avDetails.Add(new AVDetails
                {
                    Affid = mcafeeSubscription.Affid,
                    IsMcAfee = foundAllVirus,
                    ProductStatus = mcafeeSubscription.IsExpired ? 0 : 1,
                    ProductName = mcafeeSubscription.ProductSuitName,
                    VirusUptodate = !mcafeeSubscription.IsExpired,
                    Trial = mcafeeSubscription.IsTrialVersion ? 0 : 1,
                    ProductGUID = mcafeeSubscription.PackageId,
                    DaysLeft = Convert.ToInt32(mcafeeSubscription.ProductExpiryDays) >= 0 ? Convert.ToInt32(mcafeeSubscription.ProductExpiryDays) : Convert.ToInt32(mcafeeSubscription.ExpiredSince),
                });
            }
            catch (Exception ex)
            {
                _logger.Error("Processing of Avdetails failed: " + ex.Message);
            }

            return avDetails;
        }

        /// <summary>
        /// Gets anonymous customer details, mandatory for file upload at collection upload
        /// </summary>
        /// <returns>CustomerContact</returns>
        private static CustomerContact GetAnonymousContact()
        {
            // Fixed placeholder contact used by FetchDataAsync when no contact is stored, so the
            // name and email headers are never built from a null contact.
            return new CustomerContact
            {
                FirstName = "Anonymous",
                LastName = "Anonymous",
                Email = "anonymous@anonymous.com",
                PrimaryNumber = "9999999999",
                PreferedLanguage = "en"
            };
        }

        /// <summary>
        /// This method does all the necessary prequisites and upload the click feed files to backend upload service api
        /// </summary>
        /// <param name="fileName">Zip file path to upload</param>
        /// <param name="uploadType">Flaog which identifies type of upload and wheather to check renewable period or not</param>
        /// <returns>WbServiceResult.</returns>
        private async Task<FusDetails> UploadClickFeedDataAsync(string fileName, EUploadType uploadType)
        {
            try
            {
                // Click feed passes true, so the URL is the click-stream URL unchanged, with no
                // path suffix.
                var uploadInfo = await FetchDataAsync(fileName, uploadType, FileUploadClickStreamUrl, true);

                // Only Periodic, User and Regular get a click-stream type string; any other flow
                // leaves UploadType unset.
                switch (uploadInfo.UploadTypeFlow)
                {
                    case EUploadType.Periodic:
                        uploadInfo.UploadType = FileUploadConstant.ClickStreamFileUploadTypeLog;
                        break;
                    case EUploadType.User:
                        uploadInfo.UploadType = FileUploadConstant.ClickStreamFileUploadTypeAlert;
                        break;
                    case EUploadType.Regular:
                        uploadInfo.UploadType = FileUploadConstant.ClickStreamFileUploadTypeRemoteAction;
                        break;
                }

                // With no user access token the upload continues only if UploadHelper allows
                // anonymous upload for this flow; the click-feed key for the installed build then
                // becomes the token and IsAnonymousUpload switches the AuthToken prefix.
                if (string.IsNullOrEmpty(uploadInfo.AccessToken))
                {
                    if (!_uploadHelper.CanDoAnonymousFileUpload(uploadInfo.UploadTypeFlow))
                    {
                        _logger.Info("Auth Token is empty, can't continue with clickfeed upload.");
                        return new FusDetails();
                    }
                    _logger.Info("Access token is Null or empty, so doing annonymous upload using Key");
                    var installDetails = await CentralDataStore.GetInstallDetailsAsync();
                    uploadInfo.AccessToken = _fileUploadKeyProvider.GetGeneratedKeyClickfeed(installDetails?.Build);
                    IsAnonymousUpload = true;
                }
                else
                {
                    // Resetting to false matters because the field is shared, and an earlier
                    // anonymous upload would otherwise leave the anonymous prefix on a token
                    // upload.
                    IsAnonymousUpload = false;
                }
                return await FileUploadInfoAsync(uploadInfo);
            }
            catch (Exception ex)
            {
                _logger.Error("Unknown exception occurred during File Upload to Azure server " + ex.Message);
            }
            return new FusDetails();
        }

        /// <summary>
        /// This method does all the necessary prequisites and upload the files to backend upload service api
        /// </summary>
        /// <param name="fileName">Zip file path to upload</param>
        /// <param name="uploadType">Flaog which identifies type of upload and wheather to check renewable period or not</param>
        /// <param name="isPatch">isFullSysInfoPatch</param>
        /// <returns>WbServiceResult.</returns>
        private async Task<FusDetails> UploadCollectionAsync(string fileName, EUploadType uploadType, bool isPatch = false)
        {
            try
            { 
                // The size check runs first and reads the file itself: a missing, empty or over-5
                // MB zip gives TimeAndParameterValidationFailed, which callers use to return
                // without storing.
                if (IfFileSizeExceeded(fileName, 5))
                {
                    return new FusDetails { Status = false, ErrorNumber = Convert.ToInt32(ErrorStatus.TimeAndParameterValidationFailed).ToString(), Description = "File Size Exceeded."};
                }


                if (uploadType != EUploadType.DebugLogs)
                {
                    // Every non-debug upload first calls DoAnonymousRegistrationAsync(false,
                    // false); a false return stops the upload with only Status false set and no
                    // ErrorNumber.
                    var result = await Registration.DoAnonymousRegistrationAsync(false, false);
                    if (!result)
                    {
                        return new FusDetails() { Status = false };
                    }
                }

                var uploadInfo = await FetchDataAsync(fileName, uploadType, FileUploadCollectionUrl);

                // The flow maps to the UploadType header string; SwitchboardDDV never arrives here
                // because UploadCollectionsAsync turns it into Regular, and unlisted values leave
                // UploadType unset.
                switch (uploadInfo.UploadTypeFlow)
                {
                    case EUploadType.Periodic:
                        uploadInfo.UploadType = FileUploadConstant.FileUploadTypeLog;
                        break;
                    case EUploadType.User:
                        uploadInfo.UploadType = FileUploadConstant.FileUploadTypeAlert;
                        break;
                    case EUploadType.DebugLogs:
                        uploadInfo.UploadType = FileUploadConstant.DebugLogsType;
                        break;
                    case EUploadType.Regular:
                        uploadInfo.UploadType = FileUploadConstant.FileUploadTypeRemoteAction;
                        break;
                    case EUploadType.FullSysInfo:
                        uploadInfo.UploadType = FileUploadConstant.FullSysInfoType;
                        break;
                    case EUploadType.Optimization:
                        uploadInfo.UploadType = FileUploadConstant.AutofixType;
                        break;
                    case EUploadType.Oobe:
                        uploadInfo.UploadType = FileUploadConstant.Oobe;
                        break;
                }

                if (string.IsNullOrEmpty(uploadInfo.AccessToken))
                {
                    if (!_uploadHelper.CanDoAnonymousFileUpload(uploadInfo.UploadTypeFlow))
                    {
                        _logger.Info("Auth Token is empty, can't continue with collection upload.");
                        return new FusDetails();
                    }
                    _logger.Info("Access token is Null or empty, so doing annonymous upload using Key");
                    var installDetails = await CentralDataStore.GetInstallDetailsAsync();
                    // The anonymous key is chosen by the mapped type string, not the enum: debug
                    // logs, full sys-info, autofix and OOBE have their own keys, while Log, Alert,
                    // RemoteAction or an unset type fall to the collection key.
                    string api_key = uploadInfo.UploadType switch
                    {
                        FileUploadConstant.DebugLogsType => _fileUploadKeyProvider.GetGeneratedKeyDebugLog(installDetails?.Build),
                        FileUploadConstant.FullSysInfoType => _fileUploadKeyProvider.GetGeneratedKeyFullSysInfo(installDetails?.Build),
                        FileUploadConstant.AutofixType => _fileUploadKeyProvider.GetGeneratedKeyAutoFix(installDetails?.Build),
                        FileUploadConstant.Oobe => _fileUploadKeyProvider.GetGeneratedKeyOobe(installDetails?.Build),
                        _ => _fileUploadKeyProvider.GetGeneratedKeyCollection(installDetails?.Build),
                    };

                    uploadInfo.AccessToken = api_key;
                    // Set only after the token is replaced, so CreateHeaderAsync pairs the
                    // anonymous prefix with the generated key.
                    IsAnonymousUpload = true;
                }
                else
                {
                    IsAnonymousUpload = false;
                }

                // isPatch matters only for the FullSysInfo header pair built in CreateHeaderAsync.
                return await FileUploadInfoAsync(uploadInfo, isPatch);
            }
            catch (Exception ex)
            {
                _logger.Error("Unknown exception occurred during File Upload to Azure server " + ex.Message);
            }
            return new FusDetails();
        }

        /// <summary>
        /// Gets Device and registration details, check for validity of generated url and uploads collection file
        /// </summary>
        /// <param name="uploadInfo">file Upload request info instance</param>
        /// <param name="isPatch">isFullSysInfoPatch</param>
        /// <returns>WbServiceResult.</returns>
        private async Task<FusDetails> FileUploadInfoAsync(FileUploadRequestInfo uploadInfo, bool isPatch = false)
        {
            // The target URL must pass certificate domain validation and the device must have a
            // service tag; either failure returns a default FusDetails, which callers treat as a
            // failed upload.
            if (!_certificateUtility.ValidateDomain(uploadInfo.Url))
            {
                _logger.Error("Invalid Domain for file upload.");
                return new FusDetails();
            }
            if (string.IsNullOrEmpty(uploadInfo.DeviceDetails.ServiceTag))
            {
                _logger.Error("ServiceTag is null unable to proceed FileUpload");
                return new FusDetails();
            }

            return await UploadToServerAsync(uploadInfo, isPatch);
        }

        /// <summary>
        /// Creates request headers for file upload rest api
        /// </summary>
        /// <param name="requestInfo">instance of file upload request info</param>
        /// <param name="isPatch">isFullSysInfoPatch</param>
        /// <returns>returns file upload request headers</returns>
        private async Task<Dictionary<string, string>> CreateHeaderAsync(FileUploadRequestInfo requestInfo, bool isPatch)
        {
            // Builds the file-upload headers; text taken from the contact and the company goes
            // through GetAsciiFormattedValue and then HtmlEncode.
            var installDetails = await CentralDataStore.GetInstallDetailsAsync();

            var headers = new Dictionary<string, string>();
            headers.Add("DeviceID", requestInfo?.DeviceDetails?.ServiceTag);
            headers.Add("DeviceIDType", FileUploadConstant.ServiceTag);
            // The prefix depends on IsAnonymousUpload, set just before this call chain began, so
            // the prefix and the AccessToken below come from the same upload decision.
            var authTokenPrefix = _uploadHelper.GetAuthTokenPrefix(IsAnonymousUpload);
            var authToken = authTokenPrefix + requestInfo?.AccessToken;
            headers.Add("AuthToken", authToken);
            // Only the file name is sent, not the local directory path.
            headers.Add("FileName", Path.GetFileName(requestInfo?.Filename));
            headers.Add("UploadType", requestInfo?.UploadType);
            headers.Add("ClientVersion", installDetails?.Version);
            // E.g. an ASCII value such as R&D is only HTML-encoded, to R&amp;D, while café first
            // becomes base64 of its UTF-8 bytes, Y2Fmw6k=, which HtmlEncode leaves unchanged.
            headers.Add("CustomerEmail", HttpUtility.HtmlEncode(GetAsciiFormattedValue(requestInfo?.CustomerContact?.Email)));
            headers.Add("CompanyName", HttpUtility.HtmlEncode(GetAsciiFormattedValue(requestInfo?.DeviceDetails?.Company)));
            // First and last names are joined with one space before encoding; the placeholder
            // contact gives "Anonymous Anonymous".
            var contactName = requestInfo?.CustomerContact?.FirstName + " " + requestInfo?.CustomerContact?.LastName;
            headers.Add("ContactName", HttpUtility.HtmlEncode(GetAsciiFormattedValue(contactName)));
            headers.Add("clientRegId", requestInfo?.RegId);

            // DebugType is sent only on debug-log uploads and carries the category chosen in
            // UploadDebugLogsAsync, which may be an empty string.
            if (requestInfo?.UploadType == FileUploadConstant.DebugLogsType)
            {
                headers.Add("DebugType", DebugHeaderType);
            }

            if (requestInfo?.UploadType == FileUploadConstant.Oobe)
            {
                var bootDate = requestInfo?.DeviceDetails?.FirstBootDate;
                if (bootDate != null)
                {
                    // The stored boot time keeps its tick count and is only labelled UTC, not
                    // converted, then formatted with milliseconds and a trailing Z.
                    var bootDateUtc = new DateTime(((DateTime)bootDate).Ticks, DateTimeKind.Utc);
                    headers.Add("bootDate", bootDateUtc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
                }
            }
            // Full sys-info uploads always send UploadPattern and FullUploadRef; for FULL the
            // reference is null, and for PATCH it is the FusId of the stored full upload, left
            // null if reading it throws.
            if (requestInfo?.UploadType == FileUploadConstant.FullSysInfoType)
            {
                headers.Add("UploadPattern", isPatch ? "PATCH" : "FULL");
                string fullSysInfoFusId = null;
                if (isPatch)
                {
                    try
                    {
                        fullSysInfoFusId = DataStore.GetFullSysInfoUploadDetails().FusId;
                    }
                    catch(Exception ex) 
                    {
                        _logger.Error($"Error occurred during full sys info header {ex.Message}");
                    }
                }
                headers.Add("FullUploadRef", fullSysInfoFusId);
            }
            return headers;
        }

        /// <summary>
        /// Leaves null, empty and pure ASCII values unchanged; if any character is above 0x7F the
        /// whole value, not just that character, becomes base64 of its UTF-8 bytes.
        /// </summary>
        private static string GetAsciiFormattedValue(string value)
        {
            if (!string.IsNullOrEmpty(value) && NonAsciiRegex().IsMatch(value))
            {
                value = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value));
            }
            return value;
        }

        /// <summary>
        /// Gathers device, contact, registration and token data and builds the target URL. Click
        /// feed uses the given URL unchanged; otherwise a path is appended to the base:
        /// "/fullsysinfo", "/logs", "/oobe", or "/collections" for every other type, including
        /// Periodic, User, Regular and Optimization.
        /// </summary>
        private async Task<FileUploadRequestInfo> FetchDataAsync(string fileName, EUploadType uploadType, string url, bool isFromClickFeed = false)
        {
            var uploadInfo = new FileUploadRequestInfo
            {
                DeviceDetails = await CentralDataStore.GetDeviceDetailsAsync()
            };
            var customercontacts = await CentralDataStore.GetContactDetailsAsync();
            var registration = await CentralDataStore.GetRegistrationDetailsAsync();
            // The access token is read on every call; an empty token later leads the caller into
            // the anonymous-key branch.
            var accessToken = await MyAccount.GetAccessTokenAsync();
            if (isFromClickFeed)
            {
                uploadInfo.Url = url;
            }
            else
            {
                switch (uploadType) 
                {
                    case EUploadType.FullSysInfo:
                        uploadInfo.Url = url + "/fullsysinfo";
                        break;
                    case EUploadType.DebugLogs:
                        uploadInfo.Url = url + "/logs";
                        break;
                    case EUploadType.Oobe:
                        uploadInfo.Url = url + "/oobe";
                        break;
                    default:
                        uploadInfo.Url = url + "/collections";
                        break;
                }
            }

            uploadInfo.Filename = fileName;
            uploadInfo.AccessToken = accessToken;
            // Only the first stored contact is used; with none, the placeholder contact fills the
            // name and email headers.
            if (customercontacts != null && customercontacts.Count > 0)
            {
                uploadInfo.CustomerContact = customercontacts[0];
            }
            else
            {
                uploadInfo.CustomerContact = GetAnonymousContact();
            }

            // Debug logs may be sent before any registration is stored; they go without a RegId.
            uploadInfo.RegId = registration?.RegistrationId;
            // UploadTypeFlow keeps the enum so the caller can map it to the header string after
            // this returns.
            uploadInfo.UploadTypeFlow = uploadType;
            return uploadInfo;
        }

        /// <summary>
        /// Upload file to backend upload service api
        /// </summary>
        /// <returns>returns result of upload</returns>
        private async Task<FusDetails> UploadToServerAsync(FileUploadRequestInfo uploadInfo, bool isPatch)
        {
            // Starts from a default result, so every early exit reports failure with no FusId.
            FusDetails result = new FusDetails();
            var headers = await CreateHeaderAsync(uploadInfo, isPatch);
            // A missing, unreadable or empty file yields an empty array, which is checked only
            // after the headers are built.
            byte[] fileContent = GetByteStream(uploadInfo.Filename);
            var installDetails = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            // The additional DeviceID is read again from the data store rather than taken from
            // uploadInfo.
            string currentCustomerId = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult()?.ServiceTag;
            var projectType = CentralDataStore.GetSubClientTypeAsync().GetAsyncResult();
            var additionalHeaders = new Dictionary<string, string>
            {
                { "ClientVersion", installDetails?.Version },
                { "SubClientType", projectType.ToString().ToUpperInvariant() },
                { "DeviceID", currentCustomerId }
            };

            if (fileContent.Length == 0)
            {
                _logger.Error("File bytes are empty, unable to proceed with file upload");
                return result;
            }
            // The out value is discarded; the outcome depends only on the Code in the response
            // body.
            var response = _restClient.PerformActionForFileUpload<FileUploadResponse>(EHttpRestVerb.Post, uploadInfo.Url, headers, fileContent, additionalHeaders, out _);
            // Code "10" is the only success; its Id becomes the FusId that marks an upload done
            // for the retry and batch de-duplication checks.
            if (response != null && response.Code == "10")
            {
                _logger.Info($"File Upload Response Code:{response.Code} with following message: {response.Message} and File Id: {response.Id} for uploadType: {uploadInfo.UploadType}");

                result.FusId = response.Id;
                result.StatusCode = response.Code;
                result.Message = response.Message;
                result.Status = true;
                result.Description = response.Message;
            }
            else if (response != null && response.Code == "26")
            {
                // Code "26" keeps the server code and message so UploadUserCollectionAsync can
                // recognise it; other codes are logged but not copied onto the result.
                result.StatusCode = response.Code;
                result.Message = response.Message;
                result.Status = false;
            }
            else
            {
                if (response != null)
                    _logger.Info($"File Upload Response Code:{response.Code} with following message: {response.Message} and File Id: {response.Id} and for uploadType: {uploadInfo.UploadType}");
                else
                    _logger.Info($"file upload response is null for uploadType: {uploadInfo.UploadType}");
                result.Status = false;
            }
            return result;
        }

        /// <summary>
        /// returns byte array from file path
        /// </summary>
        /// <param name="fileName">file path</param>
        /// <returns>raw file bytrs</returns>

        private byte[] GetByteStream(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    _logger.Error("fileName is null");
                    // Every failure returns an empty array rather than null; UploadToServerAsync
                    // treats a zero length as failure and sends nothing.
                    return Array.Empty<byte>();
                }
                // The path goes through ToSafeFileName before the existence check, so the file
                // checked and read is the converted path.
                fileName = ExtensionUtility.ToSafeFileName(fileName);
                if (!File.Exists(fileName))
                {
                    _logger.Error($"Unable to find the specified file {fileName}");
                    return Array.Empty<byte>();
                }
                return File.ReadAllBytes(fileName);
            }
            catch (Exception ex)
            {
                _logger.Error($"File Utility: {ex.Message}");
            }
            return Array.Empty<byte>();
        }
        #endregion

        /// <summary>
        /// /Deletes ClickFeed files from folder after successful upload.
        /// </summary>
        private void DeleteClickFeedFiles()
        {
            // Clears the three folders that feed the click-feed package, all under ProgramDataDir;
            // it is called only after a successful click-feed upload.
            var programdata = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult().ProgramDataDir;
            string clickDataFolder = FolderPath.GetFolderPath(EFeaurePath.ClickFeedData, programdata);
            string navigationDataFolder = FolderPath.GetFolderPath(EFeaurePath.NavigationData, programdata);
            string serviceDataFolder = FolderPath.GetFolderPath(EFeaurePath.ServiceData, programdata);
            DirectoryUtility.DeleteFilesInDirectory(clickDataFolder);
            DirectoryUtility.DeleteFilesInDirectory(navigationDataFolder);
            DirectoryUtility.DeleteFilesInDirectory(serviceDataFolder);
        }

        /// <summary>
        /// check size of the generated zipped file
        /// </summary>
        /// <param name="path">path of generated zip file</param>
        /// <param name="size">maximum allowed file size</param>
        /// <returns>true if generated file size is more than allowed file size else false</returns>
        private bool IfFileSizeExceeded(string path, int size)
        {
            try
            {
                _logger.Debug("IfFileSizeExceeded is started");
                // FileInfo.Length throws for a missing file, and the catch turns that into true,
                // so a missing file counts as exceeded.
                var zipSizeInfo = new FileInfo(path);
                // An empty zip also counts as exceeded, so zero bytes never reach the server from
                // this path.
                if (zipSizeInfo.Length == 0)
                {
                    return true;
                }

                // Bytes are divided by 1024 twice to get mebibytes and compared inclusively:
                // 5,242,880 bytes is exactly 5.0 and passes, 5,242,881 fails.
                if ((float)zipSizeInfo.Length / 1024 / 1024 <= size)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Exception occurred while validating zip file : " + ex);
                return true;
            }
        }

        /// <summary>
        /// Registers task at Scheduler for PeriodicClickFeedUpload.
        /// </summary>
        private void RegisterPeriodicClickFeedUpload()
        {
            try
            {
                // Fixed interval of 14 * 24 * 60 = 20160 minutes.
                var schedulerConfiguration = new SchedulerConfiguration
                {
                    PrimaryTriggerCondition = PrimaryTriggerCondition.DefaultFixedIntervalSchedule,
                    TimeIntervalInMinutes = 14 * 24 * 60 //two weeks repeating
                };
                Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, "PeriodicClickFeedUpload", 0).ConfigureAwait(false).GetAwaiter().GetResult();
                // The handler is registered without unregistering first, unlike the retry job.
                _agent.RegisterForEvent("PeriodicClickFeedUpload", PeriodicClickFeedUpload);
            }
            catch (Exception ex)
            {
                _logger.Error("Error occurs while executing: PeriodicClickFeedUpload Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Method which is called on FileUpload Event is registered for periodic click feed upload.
        /// </summary>
        private void PeriodicClickFeedUpload(object sender, EventManagerArgs e)
        {
            // Blocks the event thread until the periodic click-feed upload finishes; its result is
            // discarded, and that method catches its own exceptions.
            UploadPeriodicClickFeedAsync().ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Registers task at Scheduler for Periodic upload.
        /// </summary>
        private void RegisterPeriodicRegularUpload()
        {
            try
            {
                // Uses the scheduler's random-minutes periodic trigger with bounds 30 and 45; how
                // those bounds turn into run times is up to the scheduler.
                var schedulerConfiguration = new SchedulerConfiguration
                {
                    PrimaryTriggerCondition = PrimaryTriggerCondition.DefaultRandomMinutesPeriodicSchedule,
                    LowerRandomNumberInDay = 30,
                    UpperRandomNumberInDay = 45
                };
                Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, "PeriodicRegularUpload", 0).ConfigureAwait(false).GetAwaiter().GetResult();
                _agent.RegisterForEvent("PeriodicRegularUpload", PeriodicRegularUpload);
            }
            catch (Exception ex)
            {
                _logger.Error("Error occurs while executing: PeriodicRegularUpload Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Method which is called on Scheduling FileUpload Event is registered for periodic upload.
        /// </summary>

        private void PeriodicRegularUpload(object sender, EventManagerArgs e)
        {
            // Blocks until the periodic collection upload finishes; the result is discarded, and
            // the failure path has already armed the retry job.
            UploadPeriodicCollectionAsync().ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Registers task at Scheduler for heart beat.
        /// </summary>
        private void RegisterHeartBeat()
        {
            try
            {
                // Fixed 30-minute interval.
                var schedulerConfiguration = new SchedulerConfiguration
                {
                    PrimaryTriggerCondition = PrimaryTriggerCondition.DefaultFixedIntervalSchedule,
                    TimeIntervalInMinutes = 30 // 30 minutes
                };
                Scheduler.RegisterOrUpdateAsync(schedulerConfiguration, "SendHeartBeat", 0).ConfigureAwait(false).GetAwaiter().GetResult();
                _agent.RegisterForEvent("SendHeartBeat", SendHeartBeat);
            }
            catch (Exception ex)
            {
                _logger.Error("Error occurs while executing: SendHeartBeatAsync Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Method which is called on FileUpload Event is registered for heart beat.
        /// </summary>
        private void SendHeartBeat(object sender, EventManagerArgs e)
        {
            // The heartbeat is sent only when the EnableEsupport setting parses as true, with
            // false passed as the fallback; the same setting gates the uploads through
            // ValidatePrivacy.
            bool uploadSetting = ExtensionUtility.GetBoolValueFromString(
                                    CentralDataStore.GetAppSettingsValueAsync(EAppSetting.EnableEsupport).ConfigureAwait(false).GetAwaiter().GetResult(), false);
            if (uploadSetting)
            {
                _heartBeat.UploadHeartBeatAsync(uploadSetting).ConfigureAwait(false).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Process heart beat service of file upload plugin
        /// </summary>
        /// <param name="uploadSetting">upload setting passed to the heart beat upload</param>
        public async Task<bool> ProcessHeartBeatAsync(bool uploadSetting)
        {
            _logger.Info("ProcessHeartBeatAsync is started");
            // No privacy check here; the caller's flag goes straight to the heartbeat sender.
            return await _heartBeat.UploadHeartBeatAsync(uploadSetting);
        }

        /// <summary>
        /// This method do all the dependency registration, read inti, logger and scheduler job definition
        /// </summary>
        private void OnFileUploadPluginStart()
        {
            _logger.Info("Inside  Start Plugin: " + PluginName + " " + "Plugin Started");
            try
            {
                // The upload paths' services are resolved here from the plugin's own provider; if
                // any step throws, the rest of the fields and schedules stay unset and the error
                // is only logged.
                var serviceProvider = FileUploadDependencyResolver.GetInstance().Register(_agent);

                var keyCodeConverter = serviceProvider.GetService<IKeyCodeConverter>();

                #region Get instances of file upload

                _restClient = serviceProvider.GetService<IRestClient>();
                _uploadPackage = serviceProvider.GetService<IUploadPackage>();
                var encryptionDecryption = serviceProvider.GetService<IEncryptionDecryption>();
                _fileUploadKeyProvider = serviceProvider.GetService<IFileUploadKeyProvider>();
                _pluginResolver = serviceProvider.GetService<IPluginResolver>();
                _certificateUtility = serviceProvider.GetService<ICertificateUtility>();
                DataStore = serviceProvider.GetService<IFileUploadDataAccess>();
                _heartBeat = serviceProvider.GetService<IHeartBeat>();
                _uploadHelper = serviceProvider.GetService<IUploadHelper>();
                _applicationUtility = serviceProvider.GetService<IApplicationUtility>();
                // The first registered configuration root supplies the one encrypted entry from
                // which all three URLs come.
                var configuration = serviceProvider.GetServices<IConfigurationRoot>().FirstOrDefault();
                // Decrypting the same entry three times gives: click stream = base +
                // "/clickstream", collection = base, client info = base + "/clientinfo".
                FileUploadClickStreamUrl = encryptionDecryption.DecryptString(configuration?["FileUploadCollectionUrl"], _fileUploadKeyProvider.GetRestClientKey()) + "/clickstream";
                FileUploadCollectionUrl = encryptionDecryption.DecryptString(configuration["FileUploadCollectionUrl"], _fileUploadKeyProvider.GetRestClientKey());
                ClientInfoServicesUrl = encryptionDecryption.DecryptString(configuration["FileUploadCollectionUrl"], _fileUploadKeyProvider.GetRestClientKey()) + "/clientinfo";
                #endregion

                #region Schedule Periodic Upload
                // Schedules are registered after the URLs and services exist, because their
                // handlers use them.
                RegisterPeriodicRegularUpload();
                #endregion

                #region Schedule Periodic ClickFeed Upload
                RegisterPeriodicClickFeedUpload();
                #endregion

                #region Register Heart Beat
                RegisterHeartBeat();
                #endregion

                // The retry handler is subscribed even when no retry job is registered, so an
                // UploadFailedCollections event raised after start reaches it.
                _agent.RegisterForEvent("UploadFailedCollections", UploadFailedCollections);

                _registryUtility = serviceProvider.GetService<IRegistryUtility>();
                // On the first service start, IsFirstServiceStart(true) leads to the store's table
                // update.
                if (_registryUtility.IsFirstServiceStart(true))
                {
                    DataStore.SqlQueryToUpdateTable();
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error starting the Fileupload plugin : {ex.Message}");
            }
        }
        /// <summary>
        /// This method does all the necessary prequisites and upload the full sysinfo to backend upload service api
        /// </summary>
        /// <param name="fullSysInfoPath">Zip file path to upload</param>
        /// <param name="isPatch">flag to check whether the file is a full sysinfo or patch sysinfo</param>
        /// <returns>A <c>Task</c> method that uploads and return status of user logs.</returns>
        public async Task<FusDetails> UploadFullSysInfoAsync(string fullSysInfoPath, bool isPatch)
        {
            _logger.Info("Uploading sysinfo file");

            try
            {
                FusDetails fusDetails = ValidatePrivacy();

                if (fusDetails != null)
                {
                    return fusDetails;
                }

                // A patch needs a stored full upload with a FusId, since CreateHeaderAsync sends
                // that id as FullUploadRef.
                if(isPatch)
                {
                    var fullFusDetails = DataStore.GetFullSysInfoUploadDetails();
                    if(fullFusDetails == null || string.IsNullOrEmpty(fullFusDetails.FusId)) 
                    {
                        _logger.Error("Full FUS id is empty for Patch upload");
                        return new FusDetails();
                    }
                }

                var package = _uploadPackage.CreateFullSysInfoPackage(fullSysInfoPath, isPatch);
                if (string.IsNullOrEmpty(package.ZipFile))
                {
                    _logger.Error("Zip file name is empty, during regular collection upload");
                    return new FusDetails();
                }

                // The size-failure result is not returned early here, unlike the other paths; it
                // continues and ends up with ErrorNumber FileUploadFailed.
                var result = await UploadCollectionAsync(package.ZipFile, EUploadType.FullSysInfo, isPatch);

                result.FileName = package.ZipFile;
                result.BatchId = package.BatchId;
                result.SourceType = EScanSource.SupportAssist;
                result.UploadType = EUploadType.FullSysInfo;
                result.FileType = isPatch ? EUploadFileType.FullSysInfoPatch : EUploadFileType.FullSysInfo;
                result.UploadStatus = result.Status ? EUploadStatus.Success : EUploadStatus.Fail;
                // Only uploads that received an id are stored, so a failed sys-info upload arms no
                // daily retry.
                if (!string.IsNullOrEmpty(result.FusId))
                {
                    SaveFileUploadDetails(result);
                }

                if (!result.Status)
                {
                    result.ErrorNumber = Convert.ToInt32(ErrorStatus.FileUploadFailed).ToString();
                    result.Description = "Upload Failed";
                }
                return result;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occurred during upload regular collection async : {ex.Message}");
            }
            return new FusDetails();
        }

        /// <summary>
        /// This method does all the necessary prequisites and upload the tpm failure logs to backend upload service api
        /// </summary>
        /// <returns>A <c>Task</c> method that uploads tpm failure logs.</returns>
        public async Task UploadTpmFailureDebugLogsAsync()
        {
            try
            {
                var timeStamp = CentralDataStore.GetAppSettingsValueAsync(EAppSetting.TpmFailureLogsLastCollectionTimestamp).ConfigureAwait(false).GetAwaiter().GetResult();
                // The stored value is a Unix timestamp; when it is missing, DateTime.MinValue is
                // used, so the first call always uploads.
                DateTime lastcollectedTime = string.IsNullOrEmpty(timeStamp) ? DateTime.MinValue : Convert.ToInt64(timeStamp).ConvertToSystemDateTimeFromUnixTimeStamp();
                // Uploads at most once per 24 hours: with the last collection at T, a call at
                // T+23h is skipped and one at T+25h uploads.
                if (lastcollectedTime.AddHours(24) < DateTime.Now)
                {

                    // With no request flags set, these types match no DebugLogType rule, giving an
                    // empty DebugType header unless the package reports an eSupport upload.
                    var debugLogs = new List<DebugLogsRequest>()
                    {
                        new DebugLogsRequest {DebugLogType = EDebugLogType.ApplicationLog},
                        new DebugLogsRequest {DebugLogType = EDebugLogType.SystemEventLog},
                        new DebugLogsRequest {DebugLogType = EDebugLogType.TpmLogs}
                    };
                    var result = await UploadDebugLogsAsync(debugLogs);
                    if (result is not null && result.Status && !string.IsNullOrWhiteSpace(result.FusId))
                    {
                        // The timestamp advances only on a confirmed upload with an id, so a
                        // failure is tried again on the next call; the save is not awaited.
                        CentralDataStore.SaveAppSettingValueAsync(EAppSetting.TpmFailureLogsLastCollectionTimestamp, DateTime.Now.ToUnixTimeStamp().ToString(), false);
                    }
                }
                else
                {
                    _logger.Info("Tpm failure debug logs were uploaded in last 24 hours, hence not uploading now");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occured during upload Tpm Failure Debug logs : {ex.Message}");
            }
        }

        /// <summary>
        /// Returns null when EnableEsupport parses as true, and a ready failure result otherwise,
        /// with false passed to GetBoolValueFromString as the fallback for a missing or unparsable
        /// value.
        /// </summary>
        private FusDetails ValidatePrivacy()
        {
            bool privacySetting = ExtensionUtility.GetBoolValueFromString(CentralDataStore.GetAppSettingsValueAsync(EAppSetting.EnableEsupport).ConfigureAwait(false).GetAwaiter().GetResult(), false);
            if (!privacySetting)
            {
                _logger.Info("Privacy setting is false for File upload");

                return new FusDetails { Status = false, ErrorNumber = Convert.ToInt32(ErrorStatus.FileUploadFailed).ToString(), Description = "Privacy setting is false for File upload." };
            }
            return null;
        }

        /// <summary>
        /// GeneratedRegex supplies the body of the partial NonAsciiRegex method; it matches any
        /// single character outside 0x00 to 0x7F.
        /// </summary>
        [GeneratedRegex("[^\\x00-\\x7F]")]
        private static partial Regex NonAsciiRegex();
        #endregion
    }
}
