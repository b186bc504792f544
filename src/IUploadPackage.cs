/*
 * Builds upload packages, each returning a PackageResponse: DDV packages from alert and summary
 * files, diagnostic, general and click feed packages with an optional periodic flag, and manual,
 * debug log, full system info, optimization and OOBE packages.
 */
using Torritix.SupportAssist.Client.DomainModel;
using System.Collections.Generic;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    public interface IUploadPackage
    {
        PackageResponse CreateDDVPackage(string ddvAlertFileName, string ddvSummaryFileName, bool isDDVArchive = false);

        PackageResponse CreateDiagnosticPackage();

        PackageResponse CreateUploadPackage(bool isPeriodic = false);

        PackageResponse CreateClickFeedPackage(bool isPeriodic = false);

        PackageResponse CreateManualPackage(List<string> paths);

        PackageResponse CreateDebugLogPackage(List<DebugLogsRequest> DebugLogs);

        PackageResponse CreateFullSysInfoPackage(string fullSysInfoFilePath, bool isPatch);
        
        PackageResponse CreateOptimizationPackage();

        PackageResponse CreateUploadPackageForOobe();
    }
}
