/*
 * Heartbeat constants: status severity labels, failure categories, readable descriptions of disk,
 * memory, CPU and hardware conditions, scan result labels, a file search pattern and a client type
 * name. ESourceType lists origins of a scan and MetaDataJson lists metadata field names.
 */
using System;

namespace Torritix.SupportAssist.Client.Plugin.FileUploads
{
    public static class HeartBeatConstants
    {
        public const string statusInformation = "Informational";
        public const string statusWarning = "Warning";
        public const string statusError = "Error";
        public const string predictiveFailure = "PredictiveFailure";
        public const string diagnosticsFailure = "DiagnosticsFailure";
        public const string descrLowDiskSpace = "Low System Disk Space";
        public const string descrHighMemUsage = "High Memory Usage";
        public const string descrCPUUsage = "High CPU Usage";
        public const string descrHwFailure = "Hardware Failure detected";
        public const string descrCrHwFailure = "Critical Hardware Failure detected";
        public const string descrNoFail = "No Failures detected";
        public const string scanStatusNotDetected = "Not Detected";
        public const string scanStatusDetected = "Detected";
        public const string scanStatusDetectedCleaned = "Detected & Cleaned";
        /// <summary>
        /// A wildcard pattern of the form taken by .NET directory searches; it matches any .xml
        /// file whose name contains DCSA.
        /// </summary>
        public const string SummaryFilesExpression = "*DCSA*.xml";
        public const string ClientType = "SAAGENT";
    }

    public enum ESourceType
    {
        Torritix,
        ImageAssist,
        TechDirect,
        Factory,
        eSupport
    }

    public enum MetaDataJson
    {
        ClientVersion,
        ServiceTag,
        EULA,
        Entitlement,
        Registered,
        ClientType,
        Date,
        CustomerFilePresent,
        SourceType,
        SubClientType,
        HwDiagSource,
        AlertPolicyVersion
    }
}
