/*
 * Builds the folders and archives the client uploads. Each public Create...Package method stages
 * files in a per-batch folder under the program-data reports or click-feed area, writes a
 * MetaData.json describing the device and settings, and then zips the folder (or gzips a single
 * file). The batch id is the current UTC time to the second, and folder names are rebuilt from it,
 * so CreateBasicPackage and GetCompressedZipFile must get the same batch id and directory suffix
 * to meet at the same folder. Feature activity logs are moved out of their source folders, so each
 * file reaches one package, while DDV, agent and sub-agent logs are copied. Debug-log packages are
 * built under a static lock and set the shared serviceTag field that GetFileName reads, and
 * metadata writing has its own static lock. Each Create...Package method catches its exceptions,
 * logs them and returns a PackageResponse with two empty strings.
 */
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.ServiceRegistry;
using Torritix.SupportAssist.Client.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    /// <summary>
    /// Provides UploadPackage related operations.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public partial class UploadPackage : IUploadPackage
    {
        #region Private Data Members
        /// <summary>
        /// Search pattern for DDV alert files in the DDV data folder, used only by
        /// AppendArchiveDDVDataToPackage.
        /// </summary>
        private const string AlertFilesExpression = "*DCSA_Alerts*.xml";
        /// <summary>
        /// Fixed names looked up in the diagnostic feature folder; CreateBasicPackage passes both
        /// to CreateDishaStructure, which renames them with tag and batch id.
        /// </summary>
        private const string SysInfoFile = "filtered_sysinfo.xml";
        private const string DiagFile = "filtered_diagnostics.xml";
        /// <summary>
        /// The next four constants name the insights and remediation log files and their folders
        /// under the platform folder in common application data; only CreateInsightsLogStructure
        /// and CreateRemediationLogStructure read them.
        /// </summary>
        private const string _insightLogFile = "TorritixInsightsAgent.log";
        private const string _remediationLogFile = "TorritixRemediation.log";
        private const string _insightsFolder = "Torritix Insights";
        private const string _remediationFolder = "Torritix Remediation";
        /// <summary>
        /// Folder under common application data, and under the x86 program files folder for the
        /// update-service startup log, that holds sub-agent, tech hub, insights and remediation
        /// logs.
        /// </summary>
        private const string _platform = "Torritix";
        /// <summary>
        /// These two strings name the package subfolders and also appear in the start-up debug
        /// messages of the two log-structure methods.
        /// </summary>
        private const string _insights = "Insights";
        private const string _remediation = "Remediation";
        /// <summary>
        /// Limit shared by both loops in AppendArchiveDDVDataToPackage: a file older than this many
        /// days ends the scan, and at most this many files of each kind are copied.
        /// </summary>
        private const int numberOfDaysForDdvFiles = 10;
        /// <summary>
        /// Static, so CreateMetaDataFile runs one at a time across every instance of this class,
        /// not just per object.
        /// </summary>
        private static object _logFileSyncingObject = new Object();
        /// <summary>
        /// Static lock that lets only one debug-log package be built at a time across all
        /// instances, which also keeps the serviceTag field steady while the copy helpers read it.
        /// </summary>
        private static readonly object _syncObject = new object();
        private readonly IAgent _agent;
        private readonly IUploadHelper _uploadHelper;
        private readonly IPluginResolver _pluginResolver;
        private readonly ILogger _logger = LogManager.GetLogger(typeof(UploadPackage));

        /// <summary>
        /// Service Tag
        /// </summary>
        private string serviceTag = string.Empty;
        #endregion

        #region constructor
        /// <summary>
        /// Stores the collaborators as given; the central data store is not resolved here but on
        /// every use of CentralDataStore.
        /// </summary>
        public UploadPackage(IAgent agent, IUploadHelper uploadHelper, IPluginResolver pluginResolver)
        {
            _agent = agent;
            _uploadHelper = uploadHelper;
            _pluginResolver = pluginResolver;
        }
        #endregion

        /// <summary>
        /// Resolves the store through the plugin resolver on every access instead of caching it;
        /// the as-cast gives null if the resolved plugin is not an ICentralDataStore, and the calls
        /// on it then throw NullReferenceException into the caller's catch.
        /// </summary>
        public ICentralDataStore CentralDataStore => this._pluginResolver.GetInternalPlugin(_agent, typeof(ICentralDataStore)) as ICentralDataStore;

        /// <summary>
        /// Create ClickFeed Package
        /// </summary>
        /// <returns>PackageResponse</returns>
        public PackageResponse CreateClickFeedPackage(bool isPeriodic = false)
        {
            bool isLogFileRequired = false; //This is to verify whether  ClickStream/Driver/Survey file exists
            _logger.Info("BEGIN : Creating ClickFeedLog And CompressingZipFile");
            string batchId;
            // The batch id is UTC time to the second in yyyyMMddHHmmss form, fourteen digits; it
            // names the staging folder and is returned as the package id, so two calls in the same
            // second share it.
            var currentDateTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
            batchId = currentDateTime.ToString("yyyyMMddHHmmss");
            try
            {

                // ConfigureAwait(false).GetAwaiter().GetResult() blocks this thread until the
                // store answers and rethrows the task's own exception rather than an
                // AggregateException; the same pattern is used for every store read in this class.
                var installDetails = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                // Create Root Directory
                string clickFeedLogDir = CreateClickFeedRootDirectoryStructure(batchId, !isPeriodic, installDetails.ProgramDataDir);
                // Three source folders: click-stream text logs, driver text logs and survey JSON
                // files; the fourth, Clickfeed, is searched for earlier zip archives whose newest
                // creation time becomes the survey cut-off.
                string clickFeedPath = DomainModel.FolderPath.GetFolderPath(EFeaurePath.ClickFeedLogPath, installDetails.ProgramDataDir);
                string driverPath = DomainModel.FolderPath.GetFolderPath(EFeaurePath.ClickFeedDriverLogPath, installDetails.ProgramDataDir);
                string microSurveyPath = DomainModel.FolderPath.GetFolderPath(EFeaurePath.ClickFeedMicroSurveyLogPath, installDetails.ProgramDataDir);
                string Clickfeed = DomainModel.FolderPath.GetFolderPath(EFeaurePath.MicroSurveyPath, installDetails.ProgramDataDir);
                // Survey files alone do not make a package: when neither the click-stream nor the
                // driver folder exists, the method returns before surveys are looked at, although
                // the staging folder was already created above.
                if (!Directory.Exists(clickFeedPath) && !Directory.Exists(driverPath))
                    return new PackageResponse(string.Empty, string.Empty);
                isLogFileRequired = ClickFeedPackages(isLogFileRequired, clickFeedLogDir, clickFeedPath, driverPath, microSurveyPath, Clickfeed);

                // The flag becomes true only when ClickFeedPackages found at least one
                // click-stream, driver or survey file; otherwise no metadata or zip is made.
                if (!isLogFileRequired)
                    return new PackageResponse(string.Empty, string.Empty);
                // MetaData.json is written into the click-stream source folder rather than the
                // staging folder; the next statement copies every JSON file found there, newest
                // first, so the metadata reaches the package through that copy.
                CreateMetaDataFile(clickFeedPath, batchId);
                GetFileInfosForJson(clickFeedPath).Where(metaDataFile => metaDataFile != null).ToList().ForEach(metaDataFile =>
                {
                    Utilities.FileUtility.CopyFile(metaDataFile.FullName, Path.Combine(clickFeedLogDir, metaDataFile.Name));
                });
                // The folder is compressed in place; the response path is the staging folder path
                // with .zip appended.
                string zipFilePath = ZipUtility.CompressFolder(clickFeedLogDir);
                _logger.Info("END : Creating ClickFeedLog And CompressingZipFile");
                return new PackageResponse(batchId, clickFeedLogDir + ".zip");
            }
            catch (Exception ex)
            {
                // Any failure, from the data store, a copy or compression, ends here, and the
                // caller gets an empty batch id and path.
                _logger.Error("Unable to append CreateClickFeedLogAndCompressedZipFile activity log Archive data to the package " + ex.Message);
            }
            return new PackageResponse(string.Empty, string.Empty);
        }

        /// <summary>
        /// This method is to structure the log files from DDV, MicroSurvey and ClickFeed paths.
        /// </summary>
        /// <param name="isLogFileRequired"></param>
        /// <param name="clickFeedLogDir"></param>
        private static bool ClickFeedPackages(bool isLogFileRequired, string clickFeedLogDir, string clikFeedPath, string driverPath, string microSurveyPath, string Clickfeed)
        {
            // The caller only guarantees that one of the click-stream and driver folders exists,
            // so a missing one gives no files.
            var clickFeedLogFiles = Utilities.DirectoryUtility.GetFileInfos(clikFeedPath, "*.txt").ToArray();
            // Click-stream files go into a ClickStream subfolder of the staging folder; the flag
            // only ever changes from false to true in this method, so an earlier true is kept.
            if (clickFeedLogFiles != null && clickFeedLogFiles.Length > 0)
            {
                // Copies keep the source file name, so files with the same name from two runs into
                // one staging folder target the same path.
                clickFeedLogFiles?.Where(clikFeedLogFile => clikFeedLogFile != null).ToList().ForEach(clikFeedLogFile =>
                {
                    Utilities.FileUtility.CopyFile(clikFeedLogFile.FullName, Path.Combine(clickFeedLogDir, "ClickStream", clikFeedLogFile.Name));
                });
                isLogFileRequired = true;
            }
            // Driver logs follow the same rule into a Driver subfolder; either folder alone is
            // enough to set the flag.
            var driverLogFiles = Utilities.DirectoryUtility.GetFileInfos(driverPath, "*.txt").ToArray();
            if (driverLogFiles != null && driverLogFiles.Length > 0)
            {
                driverLogFiles?.Where(driverLogFile => driverLogFile != null).ToList().ForEach(driverLogFile =>
                {
                    Utilities.FileUtility.CopyFile(driverLogFile.FullName, Path.Combine(clickFeedLogDir, "Driver", driverLogFile.Name));
                });
                isLogFileRequired = true;
            }
            // The survey step gets the flag and can only keep or set it, so the result is true
            // when any of the three sources held a file.
            isLogFileRequired = CreateClickFeedMicroSurvey(isLogFileRequired, clickFeedLogDir, microSurveyPath, Clickfeed);
            return isLogFileRequired;
        }
        /// <summary>
        /// This method is to create microsurvey package from Clickfeed
        /// </summary>
        /// <param name="isLogFileRequired"></param>
        /// <param name="clickFeedLogDir"></param>
        private static bool CreateClickFeedMicroSurvey(bool isLogFileRequired, string clickFeedLogDir, string microSurveyPath, string clickFeed)
        {
            // Surveys are taken only when the survey folder exists; otherwise the incoming flag is
            // returned unchanged.
            if (microSurveyPath != null && Directory.Exists(microSurveyPath))
            {
                // Newest zip in the click-feed folder by creation time; DirectoryInfo.GetFiles
                // throws DirectoryNotFoundException if that folder is missing, and the exception
                // reaches CreateClickFeedPackage's catch.
                var latestclickfeed = new DirectoryInfo(clickFeed).GetFiles("*.zip")
                                                      .OrderByDescending(f => f.CreationTime)
                                                      .FirstOrDefault();
                // All *.json files directly in the survey folder; subfolders are not searched.
                var microSurveyLogFiles = new DirectoryInfo(microSurveyPath).GetFiles("*.json");
                // With no earlier zip, the oldest survey file becomes the cut-off, so every file
                // is copied.
                if (latestclickfeed == null && microSurveyLogFiles.Length > 0)
                    latestclickfeed = new FileInfo(microSurveyLogFiles.OrderBy(f => f.CreationTime).First().FullName);
                if (microSurveyLogFiles != null && microSurveyLogFiles.Length > 0)
                {
                    // Example: with the newest zip created at 10:00, a survey created at 09:59 is
                    // left out and one created at 10:00 or later is copied into Survey; the flag
                    // is set whenever any survey file exists, even if the filter copies none.
                    microSurveyLogFiles.Where(f => f.CreationTime >= latestclickfeed?.CreationTime).ToList().ForEach(microSurveyLogFile =>
                    {
                        Utilities.FileUtility.CopyFile(microSurveyLogFile.FullName, Path.Combine(clickFeedLogDir, "Survey", microSurveyLogFile.Name));
                    });
                    isLogFileRequired = true;
                }
            }
            return isLogFileRequired;
        }
        /// <summary>
        /// Creates the upload package for Oobe
        /// </summary>
        /// <returns>the Upload package</returns>
        public PackageResponse CreateUploadPackageForOobe()
        {
            try
            {
                _logger.Info("CreateUploadPackage for oobe is started");
                // Device and install details give the service tag and program-data folder for the
                // staging folder, for example reports\ABC1234_..._<batch id>_oobe for tag ABC1234.
                var deviceDetails = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                var installDetails = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                var currentDateTime = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now);
                string batchId = currentDateTime.ToString("yyyyMMddHHmmss");
                string rootDir = Path.Combine(Path.Combine(installDetails.ProgramDataDir, "reports"), string.Format("{0}_SupportAssistClient_{1}_oobe", deviceDetails.ServiceTag, batchId));
                DirectoryUtility.CreateDirectory(rootDir);
                // Metadata is written before the blob check, so when the blobs are missing the
                // staging folder keeps only MetaData.json and no zip is made.
                CreateMetaDataFile(rootDir, batchId);

                // The oobe\info folder under the Windows system folder, for example
                // C:\Windows\System32\oobe\info.
                string oobeDataPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "oobe"), "info");
                // All three blob files are required; userchoices.xml is optional and copied only
                // when present.
                if (Directory.Exists(oobeDataPath) && File.Exists($"{oobeDataPath}\\userdata.blob") && File.Exists($"{oobeDataPath}\\sessionkey.blob") && File.Exists($"{oobeDataPath}\\pubkey.blob"))
                {
                    // File.Copy without overwrite throws if the target already exists, as when two
                    // calls share one second's batch id; the catch then returns an empty response.
                    File.Copy($"{oobeDataPath}\\userdata.blob", Path.Combine(rootDir, "userdata.blob"));
                    File.Copy($"{oobeDataPath}\\sessionkey.blob", Path.Combine(rootDir, "sessionkey.blob"));
                    File.Copy($"{oobeDataPath}\\pubkey.blob", Path.Combine(rootDir, "pubkey.blob"));
                    if (File.Exists($"{oobeDataPath}\\userchoices.xml"))
                        File.Copy($"{oobeDataPath}\\userchoices.xml", Path.Combine(rootDir, "userchoices.xml"));
                }
                else
                {
                    return new PackageResponse(string.Empty, string.Empty);
                }
                // The returned path is exactly the one CompressFolder gives.
                var zipFilePath = ZipUtility.CompressFolder(rootDir);
                return new PackageResponse(batchId, zipFilePath);
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected Error Occurred during creation of upload package of oobe " + ex.Message);
            }
            return new PackageResponse(string.Empty, string.Empty);
        }
        /// <summary>
        /// Creates the upload package that contains all data files
        /// </summary>
        /// <param name="isPeriodic">Determines if periodic upload or not</param>
        /// <returns>the Upload package</returns>
        public PackageResponse CreateUploadPackage(bool isPeriodic = false)
        {
            try
            {
                _logger.Info("CreateUploadPackage is started");
                // CreateBasicPackage stages the folder; the same isPeriodic must pick the suffix
                // here, since GetCompressedZipFile rebuilds the folder path from batch id and
                // suffix and returns an empty path when no such folder exists.
                string batchId = CreateBasicPackage(string.Empty, string.Empty, isPeriodic).Item1;
                string zipFilePath = GetCompressedZipFile(batchId, isPeriodic ? EDirSuffix.Log : EDirSuffix.None);
                return new PackageResponse(batchId, zipFilePath);
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected Error Occurred during creation of upload package " + ex.Message);
            }
            return new PackageResponse(string.Empty, string.Empty);
        }

        /// <summary>
        /// Create Optimization Data Package 
        /// </summary>
        /// <returns>PackageResponse</returns>
        public PackageResponse CreateOptimizationPackage()
        {
            try
            {
                _logger.Info("Create Optimization Package is started");
                // The optimization folder ends in _autofix, and EDirSuffix.Optimization makes
                // GetCompressedZipFile look for that same name.
                string batchId = CreateBasicOptimizationPackage().Item1;
                string zipFilePath = GetCompressedZipFile(batchId, EDirSuffix.Optimization);
                return new PackageResponse(batchId, zipFilePath);
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected Error Occurred during creation of upload optimization package " + ex.Message);
            }
            return new PackageResponse(string.Empty, string.Empty);
        }

        /// <summary>
        /// Create ManualPackage
        /// </summary>
        /// <param name="paths">List of files to return</param>
        /// <returns>the Upload package</returns>
        public PackageResponse CreateManualPackage(List<string> paths)
        {
            try
            {
                _logger.Debug("CreateManualPackage is started");

                // Deconstructs the tuple into batch id, staging folder and install details; the
                // basic package is built as non-periodic, so archived DDV data is added explicitly
                // on the next step.
                var(batchId,sourceDir,installDetails) = CreateBasicPackage(string.Empty, string.Empty);

                var ddvDataPath = installDetails.ProgramDataDDVDir;

                // Copy archive DDV data
                AppendArchiveDDVDataToPackage(sourceDir, ddvDataPath);


                // A null list throws here, after the staging folder exists, and the catch returns
                // an empty response.
                foreach (var path in paths)
                {
                    string newPath = string.Empty;
                    // check files have proper zip extension
                    if (IfValidFileFormat(path, System.IO.Path.Combine(installDetails.ProgramDataDir, "reports"), out newPath))
                    {
                        // Only the file name is kept in the package, so two inputs with the same
                        // name end up at the same target path.
                        var filename = Path.GetFileName(newPath);
                        // A non-zip file is copied as the zip that IfValidFileFormat made of it.
                        FileUtility.CopyFile(newPath, Path.Combine(sourceDir, filename));
                    }
                }

                // The extra software logs are added only when one of the activity subfolders, or
                // the toolkit log location on the machine, passes FileUtility.IsFileExists.
                if (IsSoftwareAndHardwareUpload(System.IO.Path.Combine(sourceDir, "Software"), installDetails.ProgramDataDir))
                {
                    var programDataDir = installDetails.ProgramDataSREDir;
                    // Three fixed logs from the SRE program-data folder, each copied into the
                    // package's Software subfolder only if it exists.
                    if (File.Exists(Path.Combine(programDataDir, "JSONFromTorritix.Log")))
                    {
                        FileUtility.CopyFile(programDataDir + "\\JSONFromTorritix.Log", sourceDir + "\\Software\\JSONFromTorritix.Log");
                    }
                    if (File.Exists(Path.Combine(programDataDir, "JSONFromSRE.Log")))
                    {
                        FileUtility.CopyFile(programDataDir + "\\JSONFromSRE.Log", sourceDir + "\\Software\\JSONFromSRE.Log");
                    }
                    if (File.Exists(Path.Combine(programDataDir, "ExceptionLog.Log")))
                    {
                        FileUtility.CopyFile(programDataDir + "\\ExceptionLog.Log", sourceDir + "\\Software\\ExceptionLog.Log");
                    }
                }

                // EDirSuffix.None matches the unsuffixed folder that CreateBasicPackage made with
                // its default isPeriodic of false.
                var zipFilePath = GetCompressedZipFile(batchId, EDirSuffix.None);

                return new PackageResponse(batchId, zipFilePath);
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected Error Occurred while creating manual Package : " + ex.Message + " ");
            }
            return new PackageResponse(string.Empty, string.Empty);
        }

        /// <summary>
        /// Check whether Hardware or Software or DIY or AV or Performance or Network or CleanFiles files / folders are present or not
        /// </summary>
        /// <param name="rootDirSoftware">ALERT AND COLLECT</param>
        /// <param name="programDataDir">ProgramDataPath</param>
        /// <returns>Returns boolean</returns>
        private static bool IsSoftwareAndHardwareUpload(string rootDirSoftware, string programDataDir)
        {
            // Toolkit counts when either the package's ToolKit path or the toolkit log folder
            // under program data passes the check; the other six look only inside the package's
            // Software path.
            var isToolKitPresent = FileUtility.IsFileExists(Path.Combine(rootDirSoftware, "ToolKit")) || FileUtility.IsFileExists(DomainModel.FolderPath.GetToolKitLogs(programDataDir));
            var isCleanFilesPresent = FileUtility.IsFileExists(Path.Combine(rootDirSoftware, "CleanFiles"));
            var isNetworkPresent = FileUtility.IsFileExists(Path.Combine(rootDirSoftware, "Network"));
            var isPerformancePresent = FileUtility.IsFileExists(Path.Combine(rootDirSoftware, "Performance"));
            var isAvPresent = FileUtility.IsFileExists(Path.Combine(rootDirSoftware, "AV"));
            var isDiyPresent = FileUtility.IsFileExists(Path.Combine(rootDirSoftware, "DIY"));
            var isHarwarePresent = FileUtility.IsFileExists(Path.Combine(rootDirSoftware, "Hardware"));

            // A single match among the seven is enough.
            return isToolKitPresent || isCleanFilesPresent || isNetworkPresent || isPerformancePresent || isAvPresent || isDiyPresent || isHarwarePresent;
        }

        /// <summary>
        /// Creates the package containing DDV(Torritix Data Vault) data
        /// </summary>
        /// <param name="ddvAlertFileName">DDV(Torritix Data Vault) alert file name</param>
        /// <param name="ddvSummaryFileName">DDV(Torritix Data Vault) Summary file  name</param>
        /// <returns>the DDV package</returns>
        public PackageResponse CreateDDVPackage(string ddvAlertFileName, string ddvSummaryFileName, bool isDDVArchive = false)
        {
            try
            {
                _logger.Debug("CreateDDVPackage is started");
                (string batchId, string rootDir, InstallDetails installDetails) = CreateBasicPackage(ddvAlertFileName, ddvSummaryFileName);
                // The DDV data folder is used only by the archive step below.
                string ddvDataPath = installDetails.ProgramDataDDVDir;

                // Archived files are added only on request; the alert and summary files named by
                // the caller were already placed in the DDV folder by CreateBasicPackage.
                if (isDDVArchive)
                {
                    AppendArchiveDDVDataToPackage(rootDir, ddvDataPath);
                }
                string zipFilePath = GetCompressedZipFile(batchId, EDirSuffix.None);
                return new PackageResponse(batchId, zipFilePath);
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to create DDV package : " + ex.Message);
            }
            return new PackageResponse(string.Empty, string.Empty);
        }

        /// <summary>
        /// Creates the package containing diagnostic Activity Package
        /// </summary>
        /// <returns>the Upload package</returns>
        public PackageResponse CreateDiagnosticPackage()
        {
            try
            {
                _logger.Debug("CreateDiagnasticPackage is started");
                // Same staging and compression as a non-periodic CreateUploadPackage; only the log
                // message differs.
                string batchId = CreateBasicPackage(string.Empty, string.Empty).Item1;
                string zipFilePath = GetCompressedZipFile(batchId, EDirSuffix.None);
                return new PackageResponse(batchId, zipFilePath);
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to create Diagnostic package : " + ex.Message);
            }
            return new PackageResponse(string.Empty, string.Empty);
        }

        /// <summary>
        /// Creates toolkit activity logs
        /// </summary>
        private void CreateToolKitActivityLogs()
        {
            try
            {
                _logger.Debug($"Execution started {nameof(CreateToolKitActivityLogs)}.");
                var installDetails = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                var logDir = DomainModel.FolderPath.GetToolKitLogs(installDetails.ProgramDataDir);
                // Each missing prerequisite, the toolkit log folder, the connect details or a JSON
                // file, ends the method quietly with nothing written.
                if (!Directory.Exists(logDir))
                    return;
                var torritixConnectDetails = CentralDataStore.GetTorritixConnectDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                if (torritixConnectDetails == null)
                    return;
                // Only the newest JSON by creation time is wrapped; older ones stay in the log
                // folder for later calls.
                var jsonFile = new DirectoryInfo(logDir).GetFiles("*.json")
                                                      .OrderByDescending(f => f.CreationTime)
                                                      .FirstOrDefault();
                if (jsonFile == null)
                    return;
                // The target is the toolkit feature folder that CreateToolKitActiveLog moves into
                // the package right after this method returns.
                var toolKitActivityTargetPath = DomainModel.FolderPath.GetFolderPath(EFeaurePath.ToolKitPath, installDetails.ProgramDataDir);
                if (!Directory.Exists(toolKitActivityTargetPath))
                    Directory.CreateDirectory(toolKitActivityTargetPath);
                // Metadata is built before the file is read, so a store failure reaches the catch
                // and leaves the source JSON in place.
                var toolKitMetaData = ToolKitMetaData(installDetails, torritixConnectDetails);
                ToolKitMetaTarget(jsonFile, toolKitActivityTargetPath, toolKitMetaData);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occured in {nameof(CreateToolKitActivityLogs)} method. {ex.Message}");
            }

        }
        private ToolKitMetaData ToolKitMetaData(InstallDetails installDetails, TorritixConnectDetails torritixConnectDetails)
        {
            // EULA and consent count as accepted when the setting is empty; otherwise
            // Convert.ToBoolean parses it, so "False" gives false and text other than True or
            // False throws FormatException into CreateToolKitActivityLogs' catch.
            var isEulaAccepted = CentralDataStore.GetAppSettingsValueAsync(EAppSetting.IsEulaAccepted).ConfigureAwait(false).GetAwaiter().GetResult();
            var deviceConfig = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            var warrantyDetails = CentralDataStore.GetWarrantyAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            var registerResponse = CentralDataStore.GetRegistrationDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            // Registered means a record that is not anonymous and has a non-empty id; no record
            // counts as unregistered.
            var isUserRegistered = registerResponse != null && (!registerResponse.IsAnonymousRegistration && !string.IsNullOrEmpty(registerResponse.RegistrationId));
            var isConsentOpted = CentralDataStore.GetAppSettingsValueAsync(EAppSetting.IsConsentOpted).ConfigureAwait(false).GetAwaiter().GetResult();
            // Start time is the toolkit time stamp from the connect details and end time is now
            // passed through the Unix time stamp helpers; both are written with the invariant
            // culture as yyyy/MM/dd HH:mm:ss zzz, zzz being the UTC offset such as +05:30.
            var toolKitMetaData = new ToolKitMetaData
            {
                LogType = "Toolkit",
                Version = installDetails.Version,
                Mode = "Manual",
                SessionID = ApplicationConstants.SessionId,
                StartTime = torritixConnectDetails.ToolKitTimeStamp.ToString("yyyy/MM/dd HH:mm:ss zzz", System.Globalization.CultureInfo.InvariantCulture),
                EndTime = DateTime.Now.ToUniversalTime().ToUnixTimeStamp().ConvertToSystemDateTimeFromUnixTimeStamp().ToString("yyyy/MM/dd HH:mm:ss zzz", System.Globalization.CultureInfo.InvariantCulture),
                ServiceTag = deviceConfig.ServiceTag,
                UserConsent = string.IsNullOrEmpty(isConsentOpted) || Convert.ToBoolean(isConsentOpted),
                EULA = string.IsNullOrEmpty(isEulaAccepted) || Convert.ToBoolean(isEulaAccepted),
                Entitlement = warrantyDetails.Status.ToString(),
                Registered = isUserRegistered
            };
            return toolKitMetaData;
        }

        private void ToolKitMetaTarget(FileInfo file, string toolKitTargetPath, ToolKitMetaData toolKitMetaData)
        {
            try
            {
                // The whole file is parsed with default options into object, which
                // System.Text.Json returns as a JsonElement, so Details is written back out with
                // the same JSON structure.
                using (var reader = new StreamReader(file.FullName))
                {
                    toolKitMetaData.Details = JsonSerializer.Deserialize<object>(reader.ReadToEnd(), (JsonSerializerOptions)null);
                    reader.Close();
                }
                // The name carries microsecond digits (ffffff), so two writes within one second
                // still get different names.
                JsonFileWriter.WriteJsonFileData(Path.Combine(toolKitTargetPath, "Toolkit_" + DateTime.Now.ToString("yyyyMMddHHmmssffffff") + ".json"), toolKitMetaData);
                // The source is deleted only after the write succeeds; a parse or write failure
                // leaves it for the next run and is only logged.
                FileUtility.DeleteFile(file.FullName);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString() + Environment.NewLine + ex?.InnerException?.ToString());
            }
        }
        /// <summary>
        /// Creates the package containing the full sys info data Activity Package
        /// </summary>
        /// <returns>the Upload package</returns>
        public PackageResponse CreateFullSysInfoPackage(string fullSysInfoFilePath, bool isPatch)
        {
            try
            {
                _logger.Info("CreateFullSysInfoPackage method started");
                var batchId = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).ToString("yyyyMMddHHmmss");
                var device = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                var reportsDir = Path.Combine(CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult().ProgramDataDir, "reports");
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fullSysInfoFilePath);
                // Example: tag ABC1234 and source full_sysinfo.json give
                // ABC1234_full_sysinfo_<batch id>.json in the reports folder; a patch gets .txt
                // instead.
                var fullSysInfoFileName = $"{device.ServiceTag}_{fileNameWithoutExtension}_{batchId}.json";
                if (isPatch)
                {
                     fullSysInfoFileName = $"{device.ServiceTag}_{fileNameWithoutExtension}_{batchId}.txt";
                }
                var targetPath = Path.Combine(reportsDir, fullSysInfoFileName);
                FileUtility.CopyFile(fullSysInfoFilePath, targetPath);
                // The copy in reports, not the source, is gzipped, and the response carries the
                // path GZipPackage returns.
                var fullSysInfoZipFile = ZipUtility.GZipPackage(targetPath);
                return new PackageResponse(batchId, fullSysInfoZipFile);
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected Error Occurred during creation of upload package " + ex.Message);
            }
            return new PackageResponse(string.Empty, string.Empty);
        }
        /// <summary>
        /// create a DebugLog Package 
        /// </summary>
        /// <param name="DebugLogs">The debug logs</param>
        /// <returns>the Upload package</returns>
        public PackageResponse CreateDebugLogPackage(List<DebugLogsRequest> DebugLogs)
        {
            try
            {
                // Everything from the batch id to the zip runs under the static lock, so
                // concurrent requests queue and serviceTag is not replaced in the middle of a
                // build.
                lock (_syncObject)
                {
                    var batchId = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).ToString("yyyyMMddHHmmss");
                    var device = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    var installDetails = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    // Stored in the field because GetFileName, used by several copy helpers, takes
                    // the tag from here instead of a parameter.
                    serviceTag = device.ServiceTag;
                    var reportsDir = Path.Combine(installDetails.ProgramDataDir, "reports");
                    var rootDir = Path.Combine(reportsDir, string.Format("{0}_DebugLogs_{1}", device.ServiceTag, batchId));
                    // Folder name precedence: ESupport beats SysInfo, which beats the plain name;
                    // a SysInfo request with ESupport files present still gets
                    // <tag>_DebugLogs_ES_<batch id>.
                    if (DebugLogs.Any(x => x.DebugLogType == EDebugLogType.SysInfo))
                    {
                        rootDir = Path.Combine(reportsDir, string.Format("{0}_DebugLogs_SysInfo_{1}", device.ServiceTag, batchId));
                    }
                    var isESupportFileExists = CheckIfEsupportFileExists(installDetails.ProgramDataDir);
                    if (isESupportFileExists)
                    {
                        rootDir = Path.Combine(reportsDir, string.Format("{0}_DebugLogs_ES_{1}", device.ServiceTag, batchId));
                    }

                    //Create rootDir
                    DirectoryUtility.CreateDirectory(rootDir);

                    // ESupport files are moved, not copied, so they leave the BDB log folder and
                    // the next existence check finds it empty unless new ones arrive.
                    if (isESupportFileExists)
                    {
                        //Move ESupport JSON files to Target Directory
                        MoveESupportJsonFile(installDetails.ProgramDataDir, rootDir);
                    }

                    //File the Debug Logs
                    FileDebugLogs(DebugLogs, rootDir, installDetails, device, batchId);

                    //Create Metadata.json
                    CreateMetaDataFile(rootDir, batchId);

                    //Compress Folder
                    string zipFilePath = ZipUtility.CompressFolder(rootDir);

                    // IseSupportDebugUpload tells the caller the package carries the moved
                    // ESupport files.
                    return new PackageResponse(batchId, zipFilePath) { IseSupportDebugUpload = isESupportFileExists };
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected Error Occurred during creation of upload package " + ex.Message);
            }
            return new PackageResponse(string.Empty, string.Empty);
        }

        /// <summary>
        /// Check if ESupport Json file is generated or not 
        /// </summary>
        /// <returns>bool</returns>
        private static bool CheckIfEsupportFileExists(string programDataDirectoryPath)
        {
            var eSupportFolderPath = DomainModel.FolderPath.GetFolderPath(EFeaurePath.BdbLogs, programDataDirectoryPath);
            // Any file directly in the folder counts, not only JSON; subfolders are not searched.
            return Directory.Exists(eSupportFolderPath) && Directory.GetFiles(eSupportFolderPath).Length != 0;
        }
        /// <summary>
        ///File the Debug Logs
        /// </summary>
        /// <param name="DebugLogs">the debug logs</param>
        /// <param name="rootDir">root directory</param>
        /// <param name="installDetails">installdetails</param>
        /// <param name="device">device</param>
        /// <param name="batchId">batchId</param>
        private void FileDebugLogs(List<DebugLogsRequest> DebugLogs, string rootDir, InstallDetails installDetails, DeviceDetails device, string batchId)
        {
            // Requests are handled in list order; a type listed twice is collected twice into the
            // same subfolder, and a type with no case is skipped. Helpers with their own catch log
            // and go on, while DupLogs, BdbLogs, OsRecoveryLogs, CustomLogs and the inline cases
            // let exceptions reach CreateDebugLogPackage, which then returns an empty response.
            foreach (var debugLog in DebugLogs)
            {
                var debugLogType = debugLog.DebugLogType;
                switch (debugLogType)
                {
                    case EDebugLogType.DupLogs:
                        DupLogs(debugLog, installDetails, rootDir);
                        break;
                    case EDebugLogType.BDBLogs:
                        BdbLogs(installDetails, rootDir, device, batchId);
                        break;
                    case EDebugLogType.DTH:
                        DthLogs(rootDir);
                        break;
                    case EDebugLogType.SubAgentLogs:
                        // The agent's newest log and the sub-agent log both go into a
                        // SupportAssist subfolder; the batch id ties the agent log's name to this
                        // package.
                        var supportAssistFolder = Path.Combine(rootDir, "SupportAssist");
                        DirectoryUtility.CreateDirectory(supportAssistFolder);
                        AppendLogFileToPackage(batchId, supportAssistFolder, device.ServiceTag, installDetails.ProgramDataDir);
                        var root = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        CopySupportAssistSubAgentLogFile(supportAssistFolder, root);
                        break;
                    case EDebugLogType.OsRecovery:
                        OsRecoveryLogs(installDetails, rootDir);
                        OsRecoverySubAgentLogs(rootDir);
                        break;
                    case EDebugLogType.SARemediation:
                        // Only SoftwareDiagnostics.00.log of the SA remediation sub-agent is
                        // taken, keeping its name.
                        var path = Path.Combine(rootDir, "SRE");
                        DirectoryUtility.CreateDirectory(path);
                        FileUtility.CopyFile(Path.Combine(FolderPath.GetSubAgentsPath(ESubAgentsPath.SARemediation, installDetails.ProgramDataDir), "SoftwareDiagnostics.00.log"), Path.Combine(path, "SoftwareDiagnostics.00.log"));
                        break;
                    case EDebugLogType.SysInfo:
                        // Five hardware-diagnostic result files are copied into FullSysInfoFiles
                        // under new names; two of the names come from DiagnosticUtility helpers
                        // that are given the target folder.
                        var fullSysInfoFile = Path.Combine(rootDir, "FullSysInfoFiles");
                        DirectoryUtility.CreateDirectory(fullSysInfoFile);
                        FileUtility.CopyFile(DiagnosticUtility.GetHwDiagResultsFilePath(installDetails.ProgramDataDir, EHwDiagFileType.FullSysInfo), Path.Combine(fullSysInfoFile, "full_sysinfo.json"));
                        FileUtility.CopyFile(DiagnosticUtility.GetHwDiagResultsFilePath(installDetails.ProgramDataDir, EHwDiagFileType.BaseFilingFile), Path.Combine(fullSysInfoFile, DiagnosticUtility.GetFullSysInfoBaseFileName(fullSysInfoFile)));
                        FileUtility.CopyFile(DiagnosticUtility.GetHwDiagResultsFilePath(installDetails.ProgramDataDir, EHwDiagFileType.PatchFile), Path.Combine(fullSysInfoFile, DiagnosticUtility.GetPatchFileName(fullSysInfoFile)));
                        FileUtility.CopyFile(DiagnosticUtility.GetHwDiagResultsFilePath(installDetails.ProgramDataDir, EHwDiagFileType.DeltaPatchFile), Path.Combine(fullSysInfoFile, "Delta_sysinfo.json"));
                        FileUtility.CopyFile(DiagnosticUtility.GetHwDiagResultsFilePath(installDetails.ProgramDataDir, EHwDiagFileType.ResponsebackFile), Path.Combine(fullSysInfoFile, "full_sysinfo_response.json"));
                        break;
                    case EDebugLogType.CustomLogs:
                        CustomLogs(rootDir, debugLog);
                        break;
                    case EDebugLogType.HardwareDiagSubAgent:
                        // Hardware diagnostics collects the DTP sub-agent logs and the hardware
                        // diagnostics sub-agent log, each into its own folder.
                        DtpLogs(rootDir);
                        HardwareDiagSubAgentLogs(rootDir);
                        break;
                    case EDebugLogType.CoreServicesClient:
                        CoreServicesClientLogs(rootDir);
                        break;
                }
            }
        }

        private string GetFileName(string fileName)
        {
            // Builds <serviceTag>_<name>_<UTC time>.log with a fresh time stamp, so it can differ
            // from the package batch id by a second or more; serviceTag is whatever
            // CreateDebugLogPackage last set, empty before its first call.
            var batchId = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).ToString("yyyyMMddHHmmss");
            return $"{serviceTag}_{fileName}_{batchId}.log";
        }
        private void CoreServicesClientLogs(string rootDir)
        {
            try
            {
                _logger.Debug($"{nameof(CoreServicesClientLogs)} is started");
                var coreServicesClient = Path.Combine(rootDir, "CoreServices");
                DirectoryUtility.CreateDirectory(coreServicesClient);
                // Sub-agent paths here are resolved under the platform folder in common
                // application data, not under the install's program-data folder.
                var platformPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _platform);
                // The fixed CoreServices.Client.log is renamed through GetFileName, for example
                // <tag>_CoreServices_<time>.log.
                FileUtility.CopyFile(Path.Combine(FolderPath.GetSubAgentsPath(ESubAgentsPath.CoreServicesClient, platformPath), "CoreServices.Client.log"), Path.Combine(coreServicesClient, GetFileName("CoreServices")));
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected Error Occurred during " + nameof(CoreServicesClientLogs) + " " + ex.Message);
            }
        }
        private void DtpLogs(string rootDir)
        {
            try
            {
                // Five sub-agents whose newest non-manifest log each goes into DTP; the hardware
                // diagnostics sub-agent's fixed log is also copied separately by
                // HardwareDiagSubAgentLogs.
                var TechHubList = new List<ESubAgentsPath>
                {
                ESubAgentsPath.HardwareDiagnosticsAdapter,
                ESubAgentsPath.HardwareDiagnosticExtension,
                ESubAgentsPath.PeripheralManager, ESubAgentsPath.TelemetryAccumulator,ESubAgentsPath.HardwareDiagnosticsSubAgent
                };
                _logger.Debug($"{nameof(DtpLogs)} is started");
                var dtp = Path.Combine(rootDir, "DTP");
                DirectoryUtility.CreateDirectory(dtp);
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _platform);
                // The catch sits outside the loop, so a failure for one sub-agent skips the ones
                // after it.
                foreach (ESubAgentsPath techHub in TechHubList)
                {
                    CopyDtpLogs(techHub, path, dtp);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected Error Occurred during " + nameof(DtpLogs) + " " + ex.Message);
            }
        }
        private void HardwareDiagSubAgentLogs(string rootDir)
        {
            try
            {
                _logger.Debug("SupportAssistHardwareDiagnosticsSubAgentLogs is started");
                var hardwareDiagnosticsSubAgent = Path.Combine(rootDir, "SupportAssistHardwareDiagnosticsSubAgent");
                DirectoryUtility.CreateDirectory(hardwareDiagnosticsSubAgent);
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _platform);
                CopyHardwareDiagLogs(ESubAgentsPath.HardwareDiagnosticsSubAgent, path, hardwareDiagnosticsSubAgent);
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected Error Occurred during " + nameof(HardwareDiagSubAgentLogs) + " " + ex.Message);
            }
        }

        private void OsRecoverySubAgentLogs(string rootDir)
        {
            try
            {
                _logger.Debug("SupportAssistOsRecoverySubAgentLogs is started");
                var osRecoverySubAgent = Path.Combine(rootDir, "SupportAssistOsRecoverySubAgent");
                DirectoryUtility.CreateDirectory(osRecoverySubAgent);
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _platform);
                // Copies the fixed OsRecovery.00.log into its own folder; OsRecoveryLogs, run just
                // before, takes the newest file of the same sub-agent but resolves that folder
                // under the install's program-data folder.
                CopyOsRecoveryLogs(ESubAgentsPath.OsRecovery, path, osRecoverySubAgent);
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected Error Occurred during " + nameof(OsRecoverySubAgentLogs) + " " + ex.Message);
            }
        }
        private void CopyDtpLogs(ESubAgentsPath featurePath,string path,string dtp)
        {
            // GetFileInfos sorts newest write first, so this takes the most recently written file
            // whose name lacks Manifest in any case; a missing folder gives an empty list and
            // nothing is copied.
            var copyFile = GetFileInfos(FolderPath.GetSubAgentsPath(featurePath, path)).FirstOrDefault(file => !file.Name.Contains("Manifest", StringComparison.OrdinalIgnoreCase));
            if (copyFile != null)
            {
                // The copy keeps the base name and gains tag and time stamp, so Foo.log becomes
                // <tag>_Foo_<time>.log.
                FileUtility.CopyFile(copyFile.FullName, Path.Combine(dtp, GetFileName(Path.GetFileNameWithoutExtension(copyFile.Name))));
            }
        }

        private static void CopyHardwareDiagLogs(ESubAgentsPath featurePath, string path, string hardwareDiagnosticsSubAgent)
        {
            FileUtility.CopyFile(Path.Combine(FolderPath.GetSubAgentsPath(featurePath, path), "HardwareDiagnostics.00.log"), Path.Combine(hardwareDiagnosticsSubAgent, "HardwareDiagnostics.00.log"));
        }
        private static void CopyOsRecoveryLogs(ESubAgentsPath featurePath, string path, string osRecoverySubAgent)
        {
            FileUtility.CopyFile(Path.Combine(FolderPath.GetSubAgentsPath(featurePath, path), "OsRecovery.00.log"), Path.Combine(osRecoverySubAgent, "OsRecovery.00.log"));
        }
        private void DthLogs(string rootDir)
        {
            try
            {
                _logger.Debug($"{nameof(DthLogs)} is started");
                var techhubDirectory = Path.Combine(rootDir, "DTH");
                DirectoryUtility.CreateDirectory(techhubDirectory);
                // Tech hub logs sit directly in a folder under the platform folder; the newest
                // non-manifest file is renamed through GetFileName with a fixed tech-hub label.
                var logFile = GetFileInfos(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _platform, "Torritix TechHub")).FirstOrDefault(file => !file.Name.Contains("Manifest", StringComparison.OrdinalIgnoreCase));
                if (logFile != null)
                {
                    FileUtility.CopyFile(logFile.FullName, Path.Combine(techhubDirectory, GetFileName("TorritixTechHub")));
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unexpected Error Occurred during " + nameof(DthLogs) + " " + ex.Message);
            }
        }

        /// <summary>
        /// Move ESupport JSON files to target directory.
        /// </summary>
        private static void MoveESupportJsonFile(string progData, string path)
        {
            // Every file GetFileInfos lists is moved, newest write first, keeping its name.
            var eSupportJsonFiles = GetFileInfos(DomainModel.FolderPath.GetFolderPath(EFeaurePath.BdbLogs, progData));
            if (eSupportJsonFiles != null)
            {
                foreach (var eSupportFile in eSupportJsonFiles)
                {
                    Utilities.FileUtility.MoveFile(eSupportFile.FullName, Path.Combine(path, eSupportFile.Name));
                }
            }
        }
        /// <summary>
        /// Copy SupportAssist Sub Agent Log file
        /// </summary>
        private void CopySupportAssistSubAgentLogFile(string destPath, string programData)
        {
            //Get SupportAssist Sub Agent Log file.

            var subAgentPath = DomainModel.FolderPath.GetFolderPath(EFeaurePath.SubAgentLogPath, programData);
            // The sub-agent folder is built from the sub-agent log path under common application
            // data; its newest non-manifest file is renamed through GetFileName.
            var logFile = GetFileInfos(DomainModel.FolderPath.GetSubAgentsPath(ESubAgentsPath.SupportAssistSubAgent, subAgentPath)).FirstOrDefault(file => !file.Name.Contains("Manifest", StringComparison.OrdinalIgnoreCase));
            if (logFile != null)
            {
                FileUtility.CopyFile(logFile.FullName, Path.Combine(destPath, GetFileName(Path.GetFileNameWithoutExtension(logFile.Name))));
            }
        }

        /// <summary>
        /// Collect BDB Logs
        /// </summary>
        private static void BdbLogs(DomainModel.InstallDetails installDetails, string rootDir, DomainModel.DeviceDetails device, string batchId)
        {
            // All update-service logs go into an UpdateService subfolder, each renamed with the
            // service tag and batch id.
            var bdbDir = Path.Combine(rootDir, "UpdateService");

            DirectoryUtility.CreateDirectory(bdbDir);

            //Service.log
            var serviceLogFile = GetBDBLogFile(installDetails.ProgramDataBDBDir, "Service.log");
            if (!string.IsNullOrEmpty(serviceLogFile))
            {
                // Service.log becomes <tag>_<update-service label>_<batch id>.log.
                var serviceLogPackage = Path.Combine(bdbDir, string.Format("{0}_TorritixUpdateService_{1}.log", device.ServiceTag, batchId));
                FileUtility.CopyFile(serviceLogFile, serviceLogPackage);
            }

            //DCMServiceStartup.log
            var DCMServiceStartupFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), _platform, "UpdateService", "Log", "DCMServiceStartup.log");
            // The startup log comes from the x86 program files platform folder; its package name
            // joins tag, label and batch id with no underscores.
            var DCMServiceStartupFilePackage = Path.Combine(bdbDir, string.Format("{0}DCMServiceStartup{1}.log", device.ServiceTag, batchId));
            FileUtility.CopyFile(DCMServiceStartupFile, DCMServiceStartupFilePackage);

            //BradburySubAgent.log
            var BradburySubAgentLogFile = GetBDBLogFile(installDetails.ProgramDataBDBDir, "BradburySubAgent.log");
            var BradburySubAgentLogPackage = Path.Combine(bdbDir, string.Format("{0}_BradburySubAgent_{1}.log", device.ServiceTag, batchId));
            FileUtility.CopyFile(BradburySubAgentLogFile, BradburySubAgentLogPackage);

            //eSupportAssistSubAgent.log
            var root = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The BDB API sub-agent's newest non-manifest file under common application data is
            // added last.
            CopyBDBApiSubAgentFile(bdbDir, device.ServiceTag, batchId, root);
        }
        /// <summary>
        /// Copy BDBAPI SubAgent File
        /// </summary>

        private static void CopyBDBApiSubAgentFile(string bdbDir, string serviceTag, string batchId, string root)
        {
            var eSupportFile = GetFileInfos(DomainModel.FolderPath.GetSubAgentsPath(ESubAgentsPath.BDBAPISubAgent, root)).FirstOrDefault(file => !file.Name.Contains("Manifest", StringComparison.OrdinalIgnoreCase));
            if (eSupportFile != null)
            {
                // Renamed to <tag>_<original base name>_<batch id>.log, using the package batch id
                // rather than GetFileName's fresh time.
                FileUtility.CopyFile(eSupportFile.FullName, Path.Combine(bdbDir, string.Format("{0}_{1}_{2}.log", serviceTag, Path.GetFileNameWithoutExtension(eSupportFile.Name), batchId)));
            }
        }
        /// <summary>
        /// Collect DUP Logs
        /// </summary>
        private static void DupLogs(DebugLogsRequest debugLog, DomainModel.InstallDetails installDetails, string rootDir)
        {
            var dupDir = Path.Combine(rootDir, "DupLogs");
            DirectoryUtility.CreateDirectory(dupDir);
            // Requested names are resolved against the update-package log folder under the BDB
            // program-data folder.
            var dupLogDir = Path.Combine(installDetails.ProgramDataBDBDir, "UpdatePackage", "log");

            foreach (var item in debugLog.LogFilePath)
            {
                var sourceFile = Path.Combine(dupLogDir, item);
                var targetFile = Path.Combine(dupDir, item);
                // Both checks reject names that climb out with .. or are rooted elsewhere:
                // ..\..\x.log resolves above the log folder and is skipped, a rooted name replaces
                // the base in Path.Combine and fails the same way, while x.log is copied.
                if (!IsWithinDirectory(sourceFile, dupLogDir) || !IsWithinDirectory(targetFile, dupDir))
                {
                    continue;
                }
                FileUtility.CopyFile(sourceFile, targetFile);
            }
        }

        private static bool IsWithinDirectory(string path, string baseDir)
        {
            // Both paths are made absolute first so .. segments are resolved. Example: base C:\r
            // with path C:\r\a\b.log gives a\b.log, accepted; C:\r2\x gives ..\r2\x, rejected;
            // D:\x on another drive comes back rooted, rejected; the base itself gives .,
            // accepted.
            var relative = Path.GetRelativePath(Path.GetFullPath(baseDir), Path.GetFullPath(path));
            // Matching .. only as a whole segment keeps a name such as ..notes inside the base
            // allowed.
            return relative == "." || (relative != ".." && !relative.StartsWith(".." + Path.DirectorySeparatorChar) && !Path.IsPathRooted(relative));
        }

        /// <summary>
        /// A path is allowed only if it starts with the drive root and the remainder begins with
        /// one of the two Torritix folders. The remainder is rebuilt with exactly one leading
        /// separator so the regexes can demand a match at index 0.
        /// </summary>
        private static bool IsAllowedCustomLogPath(string fullPath, string root)
        {
            // An empty root or a path on another drive is refused outright; the prefix test
            // ignores case, as Windows paths do.
            if (string.IsNullOrEmpty(root) || !fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // With root "C:\" and fullPath "C:\ProgramData\Torritix\a.log", this yields
            // "\ProgramData\Torritix\a.log". Trimming first means a root with or without a
            // trailing separator gives the same form.
            var relative = Path.DirectorySeparatorChar + fullPath.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar);
            // Index 0 is required because a match found deeper in the path, such as
            // "\Users\x\ProgramData\Torritix\", must not grant access.
            return ProgramFilesPathRegex().Match(relative) is { Success: true, Index: 0 } || ProgramDataPathRegex().Match(relative) is { Success: true, Index: 0 };
        }

        private static void OsRecoveryLogs(DomainModel.InstallDetails installDetails, string rootDir)
        {
            var path = Path.Combine(rootDir, "OsRecoveryLogs");
            DirectoryUtility.CreateDirectory(path);
            // Four fixed logs: the OS recovery log and three from SA remediation subfolders, each
            // keeping its name.
            FileUtility.CopyFile(Path.Combine(FolderPath.GetFolderPath(EFeaurePath.OsRecoveryLogPath, installDetails.ProgramDataDir), "OsRecovery.log"), Path.Combine(path, "OsRecovery.log"));
            FileUtility.CopyFile(Path.Combine(FolderPath.GetSARemediationPath(ESaRemediationPath.PluginLog, installDetails.ProgramDataSARemidiationDir), "plugin.log"), Path.Combine(path, "plugin.log"));
            FileUtility.CopyFile(Path.Combine(FolderPath.GetSARemediationPath(ESaRemediationPath.DeployerLog, installDetails.ProgramDataSARemidiationDir), "Deployer.log"), Path.Combine(path, "Deployer.log"));
            FileUtility.CopyFile(Path.Combine(FolderPath.GetSARemediationPath(ESaRemediationPath.InstallerLog, installDetails.ProgramDataSARemidiationDir), "SOSInstallerTool.log"), Path.Combine(path, "SOSInstallerTool.log"));
            // Newest written file in the OS recovery sub-agent folder, manifests included, keeping
            // its own name.
            var osRecoveryFile = GetFileInfos(Path.GetFullPath(FolderPath.GetSubAgentsPath(ESubAgentsPath.OsRecovery, installDetails.ProgramDataDir))).FirstOrDefault();
            if (osRecoveryFile != null)
            {
                FileUtility.CopyFile(osRecoveryFile.FullName, Path.Combine(path, osRecoveryFile.Name));
            }
        }
        /// <summary>
        /// Gets the BDBLogs file.  
        /// </summary>
        private static string GetBDBLogFile(string programDataBDBDir, string logFileName)
        {
            // Only builds <BDB dir>\Log\<name>; whether the file exists is not checked here.
            return Path.Combine(Path.Combine(programDataBDBDir, "Log"), logFileName);
        }

        /// <summary>
        /// Collect Custom Logs
        /// </summary>
        private static void CustomLogs(string rootDir, DebugLogsRequest debugLog)
        {
            // FolderName comes from the request, so it must stay under the debug folder: ..\x is
            // refused and the whole request skipped, with no folder created.
            var customLogs = Path.Combine(rootDir, debugLog.FolderName);
            if (!IsWithinDirectory(customLogs, rootDir))
            {
                return;
            }
            DirectoryUtility.CreateDirectory(customLogs);

            // Root is the drive root of the common application data folder, for example C:\; every
            // requested path is read relative to it.
            var root = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));

            foreach (var customLog in debugLog.LogFilePath)
            {
                // GetFullPath collapses .. segments before the check, so
                // ProgramData\<platform>\..\..\Windows\x becomes C:\Windows\x and is refused; a
                // rooted entry replaces root in Path.Combine and must still pass the same check.
                var customLogPath = Path.GetFullPath(Path.Combine(root, customLog));
                if (IsAllowedCustomLogPath(customLogPath, root))
                {
                    CustomLogsInternal(customLogPath, customLog, customLogs, root);
                }
            }
        }

        private static void CustomLogsInternal(string customFilePath, string customLog, string customLogs, string root)
        {
            // Wildcards work only in the file-name part; a * in a directory part makes this
            // directory test fail and nothing is copied.
            var customFilePathDirectory = Path.GetDirectoryName(customFilePath);
            var directoryExists = Directory.Exists(customFilePathDirectory);
            if (!directoryExists)
                return;

            // A * anywhere in the request switches to a pattern search; otherwise the single file
            // is copied.
            if (customLog.Contains('*'))
            {
                var fileName = Path.GetFileName(customFilePath);
                // The pattern is the last path part and the search covers all subfolders; matches
                // are flattened into the target by file name, so same-named files from different
                // subfolders go to the same target path.
                var files = Directory.GetFiles(customFilePathDirectory, fileName, SearchOption.AllDirectories);
                files.ToList().ForEach(matchingFile =>
                {
                    var customLogFile = Path.Combine(customLogs, Path.GetFileName(matchingFile));
                    FileUtility.CopyFile(matchingFile, customLogFile);
                });
                return;
            }

            // The target keeps only the file name of the request.
            var logFile = Path.Combine(customLogs, Path.GetFileName(customLog));
            FileUtility.CopyFile(customFilePath, logFile);
        }

        /// <summary>
        /// Create MetaData.json
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="batchId">batchId</param>
        /// <param name="customerFilePresent">flag</param>
        private void CreateMetaDataFile(string path, string batchId, bool customerFilePresent = false)
        {
            // Static lock: one metadata write at a time across all instances, with the store reads
            // inside it too.
            lock (_logFileSyncingObject)
            {
                try
                {
                    _logger.Debug($"{nameof(CreateMetaDataFile)} is started");
                    var isEulaAccepted = CentralDataStore.GetAppSettingsValueAsync(EAppSetting.IsEulaAccepted).ConfigureAwait(false).GetAwaiter().GetResult();
                    var configSource = CentralDataStore.GetAppSettingsValueAsync(EAppSetting.ConfigSource).ConfigureAwait(false).GetAwaiter().GetResult();
                    var deviceConfig = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    var warrantyConfig = CentralDataStore.GetWarrantyAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    var installDetails = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    var subClientType = CentralDataStore.GetSubClientTypeAsync().GetAsyncResult();
                    var registerResponse = CentralDataStore.GetRegistrationDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    var isUserRegistered = registerResponse != null && (!registerResponse.IsAnonymousRegistration && !string.IsNullOrEmpty(registerResponse.RegistrationId));
                    var alertPolicyVersion = CentralDataStore.GetAppSettingsValueAsync(EAppSetting.AlertPolicyVersion).ConfigureAwait(false).GetAwaiter().GetResult();

                    // Keys are MetaDataJson value names and values are strings; Dictionary.Add
                    // throws on a repeated key, so each key appears once.
                    Dictionary<string, string> registerDetails = new Dictionary<string, string>();
                    registerDetails.Add(MetaDataJson.ClientVersion.ToString(), installDetails.Version);
                    registerDetails.Add(MetaDataJson.ServiceTag.ToString(), deviceConfig.ServiceTag);
                    // An empty EULA setting is reported as True; otherwise the stored text is
                    // parsed and written back as True or False.
                    registerDetails.Add(MetaDataJson.EULA.ToString(), Convert.ToString(string.IsNullOrEmpty(isEulaAccepted) || Convert.ToBoolean(isEulaAccepted)));
                    registerDetails.Add(MetaDataJson.Entitlement.ToString(), warrantyConfig.Status.ToString());
                    registerDetails.Add(MetaDataJson.Registered.ToString(), isUserRegistered.ToString());
                    registerDetails.Add(MetaDataJson.ClientType.ToString(), HeartBeatConstants.ClientType);
                    // Date holds the batch id, so the metadata and folder name share one time
                    // stamp.
                    registerDetails.Add(MetaDataJson.Date.ToString(), batchId);
                    registerDetails.Add(MetaDataJson.CustomerFilePresent.ToString(), customerFilePresent.ToString());
                    // An unset config source falls back to the Torritix source type.
                    registerDetails.Add(MetaDataJson.SourceType.ToString(), string.IsNullOrEmpty(configSource) ? ESourceType.Torritix.ToString() : configSource);
                    // Upper-cased with the invariant culture so the value does not depend on the
                    // machine's locale.
                    registerDetails.Add(MetaDataJson.SubClientType.ToString(), subClientType.ToString().ToUpperInvariant());
                    registerDetails.Add(MetaDataJson.HwDiagSource.ToString(), "Disha");
                    registerDetails.Add(MetaDataJson.AlertPolicyVersion.ToString(), alertPolicyVersion);

                    // An older MetaData.json in the same folder, such as one left in the
                    // click-stream folder by an earlier run, is deleted before the new one is
                    // written.
                    if (File.Exists(Path.Combine(path, "MetaData.json")))
                    {
                        File.Delete(Path.Combine(path, "MetaData.json"));
                    }
                    JsonFileWriter.WriteJsonFileData(Path.Combine(path, "MetaData.json"), registerDetails);
                }
                catch (Exception ex)
                {
                    // Failures are only logged; the package goes on without metadata.
                    _logger.Error("An exception occured during CreateMetaDataFile  : " + ex.Message);
                }

            }
        }

        /// <summary>
        /// Returns the compressed zip file.
        /// </summary>
        /// <param name="batchId">Batch id.</param>
        /// <returns>archivePath.</returns>
        private string GetCompressedZipFile(string batchId, EDirSuffix logPackage, bool isLogFileRequired = true)
        {
            // An empty batch id throws before the try, so it escapes to the caller, whose catch
            // returns an empty response.
            if (string.IsNullOrEmpty(batchId))
            {
                throw new ArgumentNullException(nameof(batchId));
            }
            try
            {
                _logger.Debug("executing GetCompressedZipFile");
                var device = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                var installDetails = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                // Rebuilds the folder name the way CreateRootDirectoryStructure did, so the suffix
                // must match the one used then: Log turns reports\<tag>_..._<batch id> into the
                // same name with _log.
                string rootDir = GetRootDirectoryFromTimeStamp(batchId, device.ServiceTag, installDetails.ProgramDataDir);
                if (logPackage == EDirSuffix.Log)
                {
                    rootDir += "_log";
                }
                else if (logPackage == EDirSuffix.Optimization)
                {
                    rootDir += "_autofix";
                }
                // A missing folder throws inside the try, so this method logs and returns an empty
                // path; the caller then returns its batch id with that empty path.
                if (!Directory.Exists(rootDir))
                {
                    throw new FileNotFoundException(string.Format("Root Directory {0} corresponding to the batchId {1} doesnt exist", rootDir, batchId));
                }
                string archivePath = rootDir + ".zip";
                // An existing archive is returned as it is, with no agent log appended and no new
                // compression.
                if (File.Exists(archivePath))
                {
                    return archivePath;
                }
                // Every caller here keeps the default, so the agent's newest log is added just
                // before compression.
                if (isLogFileRequired)
                {
                    AppendLogFileToPackage(batchId, rootDir, device.ServiceTag, installDetails.ProgramDataDir);
                }
                return ZipUtility.CompressFolder(rootDir);
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to create zip package " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Create a Optimization Data package
        /// </summary>
        /// <returns>the batchid and package data path</returns>
        private Tuple<string, string, InstallDetails> CreateBasicOptimizationPackage()
        {
            var device = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            var installDetails = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            var batchId = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).ToString("yyyyMMddHHmmss");
            // Optimization packages get activity logs and metadata only: no DDV, diagnostic files,
            // hardware, extended, insights or remediation logs.
            var rootDir = CreateRootDirectoryStructure(batchId, device.ServiceTag, installDetails.ProgramDataDir, EDirSuffix.Optimization);

            CreateActivityLogStructure(rootDir, installDetails, false, false);

            // Create Meta data file
            CreateMetaDataFile(rootDir, batchId);
            return new Tuple<string, string, InstallDetails>(batchId, rootDir, installDetails);
        }
        /// <summary>
        /// Creates the basic structure of a package
        /// </summary>
        /// <param name="ddvAlertFileName">the ddv alert file to include in the package</param>
        /// <param name="ddvSummaryFileName">the ddv summary file to include in the package</param>
        /// <param name="isPeriodic">the periodic upload</param>
        /// <returns></returns>
        private Tuple<string, string, InstallDetails> CreateBasicPackage(string ddvAlertFileName, string ddvSummaryFileName, bool isPeriodic = false)
        {
            var device = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            var installDetails = CentralDataStore.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            var batchId = TimeZoneInfo.ConvertTimeToUtc(DateTime.Now).ToString("yyyyMMddHHmmss");
            // Steps run in this order: DDV, diagnostic files, activity logs, metadata, archived
            // DDV for periodic runs, then insights and remediation logs; of these only
            // CreateDDVFolderStructure lets a failure escape to the caller.
            var rootDir = CreateRootDirectoryStructure(batchId, device.ServiceTag, installDetails.ProgramDataDir, isPeriodic ? EDirSuffix.Log : EDirSuffix.None);
            // Create Software DDV folder
            if (!string.IsNullOrEmpty(installDetails.ProgramDataDDVDir))
            {
                // Skipped entirely when the install has no DDV folder, so neither alert nor
                // summary is added.
                CreateDDVFolderStructure(rootDir, ddvAlertFileName, ddvSummaryFileName, installDetails.ProgramDataDDVDir);
            }

            // Both diagnostic files are looked up by fixed name in the diagnostic feature folder.
            var sysInfoFile = Path.Combine(DomainModel.FolderPath.GetFolderPath(EFeaurePath.DiagnosticPath, installDetails.ProgramDataDir), SysInfoFile);
            var diagFile = Path.Combine(DomainModel.FolderPath.GetFolderPath(EFeaurePath.DiagnosticPath, installDetails.ProgramDataDir), DiagFile);
            CreateDishaStructure(rootDir, sysInfoFile, diagFile, batchId, device.ServiceTag);

            CreateActivityLogStructure(rootDir, installDetails, isPeriodic);

            // Create Meta data file
            CreateMetaDataFile(rootDir, batchId);
            // Copy archive DDV data
            if (isPeriodic && !string.IsNullOrEmpty(installDetails.ProgramDataDDVDir))
            {
                // Archived DDV data is added here only for periodic runs; manual and DDV packages
                // add it themselves.
                AppendArchiveDDVDataToPackage(rootDir, installDetails.ProgramDataDDVDir);
            }

            // Insights log files into the package
            CreateInsightsLogStructure(rootDir);
            // Remediation log files into the package
            CreateRemediationLogStructure(rootDir);
            return new Tuple<string, string, InstallDetails>(batchId, rootDir, installDetails);
        }
        /// <summary>
        /// Copies disha files into the package
        /// </summary>
        /// <param name="rootDir">the rootDirectory</param>
        /// <param name="sysInfoFileName">full sys info file</param>
        /// <param name="diagsInfoFileName">full diags file</param>
        /// <param name="batchId">the package batchid</param>
        /// <param name="serviceTag">the serviceTag of the device</param>
        private void CreateDishaStructure(string rootDir, string sysInfoFileName, string diagsInfoFileName, string batchId, string serviceTag)
        {
            try
            {
                _logger.Debug($"Execution started {nameof(CreateDishaStructure)}.");
                if (string.IsNullOrEmpty(rootDir))
                {
                    return;
                }
                var dishaDir = Path.Combine(rootDir, "Disha");
                DirectoryUtility.CreateDirectory(dishaDir);
                _logger.Info(dishaDir + " created");
                // When both source names are given, which is the case for every call from
                // CreateBasicPackage, files already in the folder are deleted before copying.
                if (!string.IsNullOrEmpty(sysInfoFileName) && !string.IsNullOrEmpty(diagsInfoFileName))
                {
                    DirectoryUtility.DeleteFilesInDirectory(dishaDir);
                }
                // Example: tag ABC1234 gives ABC1234_..._SysInfo_<batch id>.xml; the diagnostic
                // file is named the same way with Diagnostic.
                var sysInfoFile = $"{serviceTag}_Disha_SysInfo_{batchId}.xml";
                if (string.IsNullOrEmpty(sysInfoFileName))
                {
                    _logger.Info("Disha sys info file is empty, not including in the package");
                }
                else
                {
                    _logger.Info("Copying Disha sys info file: " + sysInfoFile);
                    FileUtility.CopyFile(sysInfoFileName, Path.Combine(dishaDir, sysInfoFile));
                }
                var diagsInfoFile = $"{serviceTag}_Disha_Diagnostic_{batchId}.xml";
                if (string.IsNullOrEmpty(diagsInfoFileName))
                {
                    _logger.Info("Disha diags info file is empty, not including in the package");
                }
                else
                {
                    _logger.Info("Copying Disha diags info file: " + diagsInfoFile);
                    FileUtility.CopyFile(diagsInfoFileName, Path.Combine(dishaDir, diagsInfoFile));
                }

            }
            catch (Exception ex)
            {
                _logger.Error($"Error occured in {nameof(CreateDishaStructure)} method: " + ex.Message);
            }
        }

        /// <summary>
        /// Creates click feed Structure
        /// </summary>
        /// <param name="batchId"></param>
        private string CreateClickFeedRootDirectoryStructure(string batchId, bool IsOnDemand, string programDataPath)
        {
            try
            {
                _logger.Debug($"Execution started {nameof(CreateClickFeedRootDirectoryStructure)}.");
                var device = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                // The folder lies under <program data>/ClickFeed and is named
                // <prefix>_<tag>_<batch id>; periodic runs, which arrive here with IsOnDemand
                // false, add _log.
                var rootDir = Path.Combine(programDataPath + "/ClickFeed", string.Format("SupportAssist_{0}_{1}", device.ServiceTag, batchId));
                if (!IsOnDemand)
                {
                    rootDir += "_log";
                }
                Utilities.DirectoryUtility.CreateDirectory(rootDir);
                Utilities.DirectoryUtility.CreateDirectory(Path.Combine(rootDir, "Driver"));
                Utilities.DirectoryUtility.CreateDirectory(Path.Combine(rootDir, "ClickStream"));
                // The upload helper adds its part of the structure after Driver and ClickStream
                // exist.
                _uploadHelper.CreateClickFeedRootDirectoryStructure(rootDir);
                return rootDir;
            }
            catch (Exception ex)
            {
                _logger.Error($"Error occured in {nameof(CreateClickFeedRootDirectoryStructure) } method: {ex.Message}");
                // On failure an empty path is returned instead of throwing.
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the root directory path
        /// </summary>
        private static string GetRootDirectoryFromTimeStamp(string batchId, string serviceTag, string applicationDataPath)
        {
            var reportsDir = Path.Combine(applicationDataPath, "reports");
            // Must stay in step with CreateRootDirectoryStructure; suffixes are added by the
            // caller.
            return Path.Combine(reportsDir, string.Format("{0}_SupportAssistClient_{1}", serviceTag, batchId));
        }

        /// <summary>
        /// Get FileInfo
        /// </summary>
        /// <param name="folderPath"></param>
        private static IOrderedEnumerable<FileInfo> GetFileInfosForJson(string folderPath)
        {
            // Newest creation time first, so FirstOrDefault picks the most recently created JSON
            // file.
            return DirectoryUtility.GetFileInfosForJson(folderPath).OrderByDescending(f => f.CreationTime);
        }

        /// <summary>
        /// Append log file to package
        /// </summary>
        /// <param name="batchId"></param>
        /// <param name="rootDir"></param>
        private void AppendLogFileToPackage(string batchId, string rootDir, string serviceTag, string applicationDataPath)
        {
            try
            {
                _logger.Debug("AppendLogFileToPackage started");
                // A missing log, batch id or folder each end the method silently with nothing
                // copied.
                var logFile = GetMostRecentLogFile(applicationDataPath);
                if (string.IsNullOrEmpty(logFile))
                {
                    return;
                }
                if (string.IsNullOrEmpty(batchId))
                {
                    return;
                }
                if (string.IsNullOrEmpty(rootDir))
                {
                    return;
                }
                //Create the log file name with service tag
                var newLogFile = Path.Combine(rootDir, string.Format("{0}_SupportAssistAgent_{1}.log", serviceTag, batchId));
                // Copied as <tag>_SupportAssistAgent_<batch id>.log.
                FileUtility.CopyFile(logFile, newLogFile);
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to append latest log file to package : " + batchId + ". " + ex.Message);
            }
        }

        /// <summary>
        /// Get most recent log file
        /// </summary>
        private string GetMostRecentLogFile(string applicationDataPath)
        {
            try
            {
                // Takes the most recently written file of any kind in the agent log folder; an
                // empty or missing folder gives an empty string.
                var fileInfo = GetFileInfos(DomainModel.FolderPath.GetFolderPath(EFeaurePath.LogPath, applicationDataPath)).FirstOrDefault();
                if (fileInfo != null)
                {
                    return fileInfo.FullName;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to get latest log file: " + ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Creates root directory and return the directory path
        /// </summary>
        /// <param name="batchId">the package batchId</param>
        /// <param name="serviceTag">service tag</param>
        /// <param name="dirSuffix">the suffix that marks a log or optimization package</param>
        /// <returns>the path of the directory</returns>
        private static string CreateRootDirectoryStructure(string batchId, string serviceTag, string appDataPath, EDirSuffix dirSuffix)
        {
            var reportsDir = Path.Combine(appDataPath, "reports");
            // Example: tag ABC1234 gives reports\ABC1234_..._<batch id>, plus _log for Log or
            // _autofix for Optimization.
            var rootDir = Path.Combine(reportsDir, string.Format("{0}_SupportAssistClient_{1}", serviceTag, batchId));
            if (dirSuffix == EDirSuffix.Log)
            {
                rootDir += "_log";
            }
            else if (dirSuffix == EDirSuffix.Optimization)
            {
                rootDir += "_autofix";
            }
            DirectoryUtility.CreateDirectory(rootDir);
            return rootDir;
        }


        /// <summary>
        /// Create DDV(Torritix Data Vault) folder and add 1. Alerts file 2. DDV Summary file into the root directory
        /// </summary>
        /// <param name="rootDir">the root directory to which DDV files were added</param>
        /// <param name="ddvAlertFileName">the ddv alert file to include in the package</param>
        /// <param name="ddvSummaryFileName">the ddv summary file to include in the package</param>
        private void CreateDDVFolderStructure(string rootDir, string ddvAlertFileName, string ddvSummaryFileName, string ddvDataPath)
        {
            _logger.Debug($"Execution started {nameof(CreateDDVFolderStructure)}.");
            // An empty rootDir throws out to the caller of CreateBasicPackage.
            if (string.IsNullOrEmpty(rootDir))
            {
                throw new ArgumentNullException(nameof(rootDir));
            }
            var ddvDir = Path.Combine(rootDir, "DDV");
            DirectoryUtility.CreateDirectory(ddvDir);

            //Alert file
            if (!string.IsNullOrEmpty(ddvAlertFileName))
            {
                // The caller's alert file keeps its own name inside DDV.
                FileUtility.CopyFile(ddvAlertFileName, Path.Combine(ddvDir, Path.GetFileName(ddvAlertFileName)));
            }
            else
            {
                _logger.Info("DDV Alert file is empty, not including in the package");
            }

            // With no summary named, the newest summary in the DDV data folder is used instead.
            if (string.IsNullOrEmpty(ddvSummaryFileName))
            {
                ddvSummaryFileName = GetLatestDDVSummaryFile(ddvDataPath);
            }

            //Summary file
            if (!string.IsNullOrEmpty(ddvSummaryFileName))
            {
                var summaryFilePath = Path.Combine(ddvDir, Path.GetFileName(ddvSummaryFileName));
                FileUtility.CopyFile(ddvSummaryFileName, summaryFilePath);
                // The mask step is given the copy's path in the package, not the source file's.
                _uploadHelper.MaskDdvSummarySoftwareInventory(summaryFilePath, CentralDataStore);
            }
            else
            {
                _logger.Info("DDV Summary file is empty, not including in the package");
            }
        }

        /// <summary>
        /// Gets latest DDV Summary file
        /// </summary>
        private string GetLatestDDVSummaryFile(string ddvDataPath)
        {
            try
            {
                _logger.Debug("GetLatestDDVSummaryFile is started");
                // Names whose underscore-separated parts include exactly Alerts are dropped:
                // A_Alerts_1.xml is excluded, but A_DCSA_Alerts.xml splits into a last part
                // Alerts.xml and stays in.
                var fileInfo = DirectoryUtility.GetFileInfos(ddvDataPath, HeartBeatConstants.SummaryFilesExpression).Where(x => !x.Name.Split('_').Contains("Alerts")).OrderByDescending(f => f.CreationTime)
                                                                                                .FirstOrDefault();
                return fileInfo != null ? fileInfo.FullName : string.Empty;
            }
            catch (Exception ex)
            {

                _logger.Error("Exception has been thrown while getting Latest DDV File Summary: " + ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Creates the Collect&Alert activity log files 
        /// </summary>
        private void CreateActivityLogStructure(string rootDir, InstallDetails installDetails, bool isperiodicUpload = false, bool isHardwareAppCrashLog = true)
        {
            try
            {
                if (string.IsNullOrEmpty(rootDir))
                {
                    throw new ArgumentNullException(nameof(rootDir));
                }

                // Toolkit runs first because its method also writes the newest toolkit record
                // before moving it in; each feature method catches its own failure, so one bad
                // folder does not stop the rest.
                var programData = installDetails.ProgramDataDir;
                CreateToolKitActiveLog(rootDir, programData);
                CreateCleanFilesActiveLog(rootDir, programData);
                CreateNetworkActiveLog(rootDir, programData);
                CreatePerformanceActiveLog(rootDir, programData);
                CreateAvActiveLog(rootDir, programData);
                CreateDiyActiveLog(rootDir, programData);
                // Optimization packages pass false and get no Hardware folder.
                if (isHardwareAppCrashLog)
                {
                    CreateHardwareFilesLog(rootDir, programData);
                }
                // Extended logs from the SRE folder are added only on periodic uploads.
                if (isperiodicUpload)
                {
                    CreateExtendedLogs(rootDir, installDetails.ProgramDataSREDir);
                }
                _logger.Info("Created Activiy log package successfully...");
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to append activity log Archive data to the package: " + ex.Message);
            }
        }

        /// <summary>
        /// Create Toolkit Active Logfile structure.
        /// </summary>
        private void CreateToolKitActiveLog(string rootDir, string programDataPath)
        {
            try
            {
                _logger.Debug($"{nameof(CreateToolKitActiveLog)} is started");
                // Must run before the move below: it writes the wrapped toolkit JSON into the
                // feature folder that the move then reads.
                CreateToolKitActivityLogs();
                var toolKitDir = Path.Combine(Path.Combine(rootDir, "Software"), "Toolkit");
                // The package folder is created even when there is nothing to move, so an empty
                // Toolkit folder can end up in the zip.
                Utilities.DirectoryUtility.CreateDirectory(toolKitDir);
                var features = DomainModel.FolderPath.GetFolderPath(EFeaurePath.ToolKitPath, programDataPath);
                if (!Directory.Exists(features))
                    return;
                // Only the newest JSON is moved and renamed with a microsecond time stamp; older
                // ones stay for later packages.
                var jsonFile = GetFileInfosForJson(features).FirstOrDefault();
                var targetFile = "Toolkit_" + DateTime.Now.ToString("yyyyMMddHHmmssffffff") + ".json";
                if (jsonFile != null)
                {
                    FileUtility.MoveFile(jsonFile.FullName, Path.Combine(toolKitDir, targetFile));
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to append Toolkit activity log Archive data to the package: " + ex.Message);
            }
        }

        /// <summary>
        /// Create Clean Files Active Log file structure.
        /// </summary>
        private void CreateCleanFilesActiveLog(string rootDir, string programDataPath)
        {
            try
            {
                _logger.Debug($"{nameof(CreateCleanFilesActiveLog)} is started");
                var cleanFilesDir = Path.Combine(Path.Combine(rootDir, "Software"), "CleanFiles");
                Utilities.DirectoryUtility.CreateDirectory(cleanFilesDir);
                var features = DomainModel.FolderPath.GetFolderPath(EFeaurePath.Clean, programDataPath);
                if (!Directory.Exists(features))
                    return;
                var jsonFiles = GetFileInfosForJson(features);
                if (jsonFiles != null)
                {
                    // Zero-length files stay in the source folder; the rest are moved, so each
                    // reaches only one package.
                    var jsonFileInfo = jsonFiles.Where(cleanLogFile => cleanLogFile != null && cleanLogFile.Length > 0);
                    foreach (var item in jsonFileInfo)
                    {
                        FileUtility.MoveFile(item.FullName, Path.Combine(cleanFilesDir, item.Name));
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to append CleanFiles activity log Archive data to the package: " + ex.Message);
            }
        }
        private void CreateHardwareFilesLog(string rootDir, string programDataPath)
        {
            try
            {
                _logger.Debug($"{nameof(CreateHardwareFilesLog)} is started");
                var hardwareDir = Path.Combine(rootDir, "Hardware");
                // Hardware sits at the package root, not under Software.
                Utilities.DirectoryUtility.CreateDirectory(hardwareDir);
                var features = DomainModel.FolderPath.GetFolderPath(EFeaurePath.Hardware, programDataPath);
                if (!Directory.Exists(features))
                    return;
                var jsonFiles = GetFileInfosForJson(features);
                if (jsonFiles != null)
                {
                    // Unlike the software features, zero-length files are moved too.
                    var logFiles = jsonFiles.Where(logFile => logFile != null);
                    foreach (var item in logFiles)
                    {
                        FileUtility.MoveFile(item.FullName, Path.Combine(hardwareDir, item.Name));
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to append HardwareFiles activity log Archive data to the package: " + ex.Message);
            }
        }
        /// <summary>
        /// Create Network Active Logfile structure.
        /// </summary>
        private void CreateNetworkActiveLog(string rootDir, string programDataPath)
        {
            try
            {
                _logger.Debug($"{nameof(CreateNetworkActiveLog)} is started");
                var networkDir = Path.Combine(Path.Combine(rootDir, "Software"), "Network");
                Utilities.DirectoryUtility.CreateDirectory(networkDir);
                var features = DomainModel.FolderPath.GetFolderPath(EFeaurePath.Network, programDataPath);
                if (!Directory.Exists(features))
                    return;
                var jsonFiles = GetFileInfosForJson(features);
                if (jsonFiles != null)
                {
                    // Same rule as clean files: only non-empty JSON files are moved.
                    var networkLogFile = jsonFiles.Where(networkLogFile => networkLogFile != null && networkLogFile.Length > 0);
                    foreach (var item in networkLogFile)
                    {
                        FileUtility.MoveFile(item.FullName, Path.Combine(networkDir, item.Name));
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to append Network activity log Archive data to the package: " + ex.Message);
            }
        }

        /// <summary>
        /// Create Performance Active Logfile structure.
        /// </summary>
        private void CreatePerformanceActiveLog(string rootDir, string programDataPath)
        {
            try
            {
                _logger.Debug($"executing {nameof(CreatePerformanceActiveLog)}");
                var performanceDir = Path.Combine(Path.Combine(rootDir, "Software"), "Performance");
                Utilities.DirectoryUtility.CreateDirectory(performanceDir);
                var features = DomainModel.FolderPath.GetFolderPath(EFeaurePath.Performance, programDataPath);
                if (!Directory.Exists(features))
                    return;
                var jsonFiles = GetFileInfosForJson(features);
                if (jsonFiles != null)
                {
                    // Only non-empty JSON files are moved; empty ones stay behind.
                    var performanceLogFile = jsonFiles.Where(performanceLogFile => performanceLogFile != null && performanceLogFile.Length > 0);
                    foreach (var item in performanceLogFile)
                    {
                        FileUtility.MoveFile(item.FullName, Path.Combine(performanceDir, item.Name));
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to append Performance activity log Archive data to the package: " + ex.Message);
            }
        }

        /// <summary>
        /// Create AV Active Logfile structure.
        /// </summary>
        private void CreateAvActiveLog(string rootDir, string programDataPath)
        {
            try
            {
                _logger.Debug($"executing {nameof(CreateAvActiveLog)}");
                var avDir = Path.Combine(Path.Combine(rootDir, "Software"), "AV");
                Utilities.DirectoryUtility.CreateDirectory(avDir);
                var features = DomainModel.FolderPath.GetFolderPath(EFeaurePath.AntiVirus, programDataPath);
                if (!Directory.Exists(features))
                    return;
                var jsonFiles = GetFileInfosForJson(features);
                if (jsonFiles != null)
                {
                    // Only non-empty JSON files are moved; empty ones stay behind.
                    var avLogFile = jsonFiles.Where(avLogFile => avLogFile != null && avLogFile.Length > 0);

                    foreach (var item in avLogFile)
                    {
                        FileUtility.MoveFile(item.FullName, Path.Combine(avDir, item.Name));
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to append AV activity log Archive data to the package: " + ex.Message);
            }
        }

        /// <summary>
        /// Create Diy Active Logfile structure.
        /// </summary>
        private void CreateDiyActiveLog(string rootDir, string programDataPath)
        {
            try
            {
                _logger.Debug($"{nameof(CreateDiyActiveLog)} is started");
                var diyDir = Path.Combine(Path.Combine(rootDir, "Software"), "DIY");
                Utilities.DirectoryUtility.CreateDirectory(diyDir);
                var features = DomainModel.FolderPath.GetFolderPath(EFeaurePath.Diy, programDataPath);
                if (!Directory.Exists(features))
                    return;
                var jsonFiles = GetFileInfosForJson(features);
                if (jsonFiles != null)
                {
                    // Only non-empty JSON files are moved; empty ones stay behind.
                    var diyLogFile = jsonFiles.Where(diyLogFile => diyLogFile != null && diyLogFile.Length > 0);
                    foreach (var item in diyLogFile)
                    {
                        FileUtility.MoveFile(item.FullName, Path.Combine(diyDir, item.Name));
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to append DIY activity log Archive data to the package: " + ex.Message);
            }
        }

        /// <summary>
        /// Creates extendedlog  folder into the root directory
        /// </summary>
        /// <param name="rootDir">the root directory</param>
        private void CreateExtendedLogs(string rootDir, string srePath)
        {
            try
            {
                _logger.Debug($"{nameof(CreateExtendedLogs)} is started");
                var extendedFolderPath = Path.Combine(rootDir, "ExtendedLogs");
                Utilities.DirectoryUtility.CreateDirectory(extendedFolderPath);
                // Source is the ExtendedLogs folder of the SRE program-data folder.
                var features = Path.Combine(srePath, "ExtendedLogs");
                if (!Directory.Exists(features))
                    return;
                // Every file, not only JSON, is moved, newest write first.
                var extendedLogs = GetFileInfos(features);
                if (extendedLogs != null)
                {
                    var jsonFileInfo = extendedLogs.Where(x => x != null);
                    foreach (var item in jsonFileInfo)
                    {
                        FileUtility.MoveFile(item.FullName, Path.Combine(extendedFolderPath, item.Name));
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to append Extended log Archive data to the package: " + ex.Message);
            }
        }

        private static List<FileInfo> GetFileInfos(string folderPath)
        {
            // Blank or missing folders give an empty list, never null, so callers can use
            // FirstOrDefault or foreach directly.
            if (!string.IsNullOrWhiteSpace(folderPath) && Directory.Exists(folderPath))
            {
                // Sorted by last write time, newest first.
                return DirectoryUtility.GetFileInfosForDir(folderPath).OrderByDescending(f => f.LastWriteTime).ToList();
            }
            return new List<FileInfo>();
        }
        private bool IfValidFileFormat(string path, string reportsDir, out string newPath)
        {
            // newPath starts as the input, so a failure leaves the caller with the original path.
            newPath = path;
            try
            {
                // The extension test is case-sensitive: a.zip is only opened, while a.ZIP takes
                // the compress route like any other file.
                if (Path.GetExtension(path).Equals(".zip"))
                {
                    // Opening reads the archive's central directory, so a corrupt or non-zip file
                    // throws and the method returns false.
                    using (System.IO.Compression.ZipFile.OpenRead(path))
                    {
                        return true;
                    }
                }
                else
                {
                    // Any other file is compressed into the reports folder, and newPath points at
                    // that new zip.
                    newPath = ZipUtility.CompressFile(path, reportsDir);
                    return true;
                }

            }
            catch (Exception ex)
            {
                _logger.Error("Exception occurred while validating Zip File" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Append archive DDV data
        /// </summary>
        /// <param name="rootDir">Root directory</param>
        /// <param name="ddvPath">ddv data path</param>
        private void AppendArchiveDDVDataToPackage(string rootDir, string ddvPath)
        {
            try
            {
                _logger.Debug("execution started AppendArchiveDDVDataToPackage");
                // Both lists are newest first by creation time, so the break below can stop at the
                // first file that is too old.
                var latestddvAlertFiles = DirectoryUtility.GetFileInfos(ddvPath, AlertFilesExpression).OrderByDescending(f => f.CreationTime);
                var latestDdvSummaryFiles = DirectoryUtility.GetFileInfos(ddvPath, HeartBeatConstants.SummaryFilesExpression).Where(x => !x.Name.Split('_').Contains("Alerts")).OrderByDescending(f => f.CreationTime);
                var ddvArchiveDir = Path.Combine(Path.Combine(rootDir, "DDV"), "Archive");
                Utilities.DirectoryUtility.CreateDirectory(ddvArchiveDir);
                // The newest summary is skipped in the loop because CreateDDVFolderStructure picks
                // that same file when no summary name is given.
                var latestSummaryfile = GetLatestDDVSummaryFile(ddvPath);
                var count = 0;
                foreach (var file in latestDdvSummaryFiles)
                {
                    // The comparison ignores case, as Windows paths do.
                    if (string.Compare(latestSummaryfile, file.FullName, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        // Example: summaries aged 1, 3 and 12 days give two archive copies, and
                        // the 12-day one ends the loop; the cap of 10 counts copies only.
                        if ((DateTime.Now - file.CreationTime).TotalDays > numberOfDaysForDdvFiles || count >= numberOfDaysForDdvFiles)
                            break;
                        if (!string.IsNullOrEmpty(file.FullName))
                        {
                            var filePath = Path.Combine(ddvArchiveDir, file.Name);
                            FileUtility.CopyFile(file.FullName, filePath);
                            // Each archived summary copy is masked like the current one.
                            _uploadHelper.MaskDdvSummarySoftwareInventory(filePath, CentralDataStore);
                            count++;
                        }

                    }
                }
                // The count restarts so alerts get their own cap of 10.
                count = 0;
                foreach (var file in latestddvAlertFiles)
                {
                    // Alert files are not compared with a latest file, so the newest alert goes
                    // into Archive too.
                    if ((DateTime.Now - file.CreationTime).TotalDays > numberOfDaysForDdvFiles || count >= numberOfDaysForDdvFiles)
                        break;
                    if (!string.IsNullOrEmpty(file.FullName))
                    {
                        var archiveFile = Path.Combine(ddvArchiveDir, file.Name);
                        FileUtility.CopyFile(file.FullName, archiveFile);
                        count++;
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Error("Unable to append DDV Archive data to the package: " + ex.Message);
            }
        }

        /// <summary>
        /// Create insights log files
        /// </summary>
        private void CreateInsightsLogStructure(string rootDir)
        {
            try
            {

                _logger.Debug($"Execution started {_insights}");
                // Copies the single insights agent log into an Insights subfolder only when both
                // the platform folder and the file exist; otherwise the package has no Insights
                // folder.
                var rootDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _platform, _insightsFolder);
                if (!Directory.Exists(rootDirectoryPath))
                {
                    return;
                }
                var InsightsLogfilePath = Path.Combine(rootDirectoryPath, _insightLogFile);
                if (File.Exists(InsightsLogfilePath))
                {
                    var insightsDirectoryPath = Path.Combine(rootDir, _insights);
                    var insightsLogFile = Path.Combine(insightsDirectoryPath, _insightLogFile);
                    Utilities.DirectoryUtility.CreateDirectory(insightsDirectoryPath);
                    FileUtility.CopyFile(InsightsLogfilePath, insightsLogFile);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error occured while copying Insights log file into collection: " + ex.Message);
            }
        }

        /// <summary>
        /// Create Remediation log files
        /// </summary>
        private void CreateRemediationLogStructure(string rootDir)
        {
            try
            {

                _logger.Debug($"Execution started {_remediation}");
                // Same rule for the remediation log: the Remediation subfolder is created only
                // when the log file exists.
                var rootDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _platform, _remediationFolder);
                if (!Directory.Exists(rootDirectoryPath))
                {
                    return;
                }
                var RemediationLogfilePath = Path.Combine(rootDirectoryPath, _remediationLogFile);
                if (File.Exists(RemediationLogfilePath))
                {
                    var remediationDirectoryPath = Path.Combine(rootDir, _remediation);
                    var remediationLogFile = Path.Combine(remediationDirectoryPath, _remediationLogFile);
                    Utilities.DirectoryUtility.CreateDirectory(remediationDirectoryPath);
                    FileUtility.CopyFile(RemediationLogfilePath, remediationLogFile);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error occured while copying Remediation log file into collection: " + ex.Message);
            }
        }
        /// <summary>
        /// Matches a backslash, Program Files, a backslash and the platform folder name, with an
        /// optional trailing backslash, ignoring case under the given culture;
        /// IsAllowedCustomLogPath accepts it only at index 0.
        /// </summary>
        [GeneratedRegex("\\\\Program Files\\\\Torritix(\\\\)?", RegexOptions.IgnoreCase, "en-IN")]
        private static partial Regex ProgramFilesPathRegex();
        /// <summary>
        /// Same shape for ProgramData; either regex matching at index 0 is enough for a custom log
        /// path.
        /// </summary>
        [GeneratedRegex("\\\\ProgramData\\\\Torritix(\\\\)?", RegexOptions.IgnoreCase, "en-IN")]
        private static partial Regex ProgramDataPathRegex();
    }
}
