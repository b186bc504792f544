namespace Torritix.SupportAssist.Client.DomainModel
{
    /// <summary>
    /// Kinds of upload; the names are stored and sent as text.
    /// </summary>
    public enum EUploadType
    {
        Alert,
        AptTelemetryLog,
        DebugLogs,
        FullSysInfo,
        Logs,
        Oobe,
        Optimization,
        Periodic,
        Regular,
        SwitchboardDDV,
        User
    }

    /// <summary>
    /// Kinds of uploaded file; the names are stored as text.
    /// </summary>
    public enum EUploadFileType
    {
        None,
        ClickFeed,
        DebugLogs,
        FullSysInfo,
        FullSysInfoPatch,
        ManualCollection,
        UserCollection
    }

    /// <summary>
    /// Upload state of a record: Fail is retried daily, Failed is final.
    /// </summary>
    public enum EUploadStatus
    {
        None,
        Success,
        Fail,
        Failed
    }

    /// <summary>
    /// Source of a scan or upload.
    /// </summary>
    public enum EScanSource
    {
        Torritix,
        SupportAssist
    }

    /// <summary>
    /// Source of an alert.
    /// </summary>
    public enum EEventSource
    {
        Ddv,
        DdvSilent,
        SODiagnostic
    }

    /// <summary>
    /// Error numbers returned to callers of the upload jobs.
    /// </summary>
    public enum ErrorStatus
    {
        FileUploadFailed = 1,
        TimeAndParameterValidationFailed = 2
    }

    /// <summary>
    /// Service types of the plugins.
    /// </summary>
    public enum EServiceType
    {
        FileUploads
    }

    /// <summary>
    /// Device kind of the client.
    /// </summary>
    public enum EProjectType
    {
        Consumer,
        Commercial
    }

    /// <summary>
    /// User preferences.
    /// </summary>
    public enum EPreference
    {
        SendPII,
        EnableSoftwareCollection
    }

    /// <summary>
    /// Application settings kept by the central data store.
    /// </summary>
    public enum EAppSetting
    {
        EnableEsupport,
        TpmFailureLogsLastCollectionTimestamp,
        HeartBeatLastScanUnixTime,
        RegistrationVersion,
        FullPackageInstalled,
        Highchecksum,
        DynamicPeriodicity,
        IsEulaAccepted,
        IsConsentOpted,
        ConfigSource,
        AlertPolicyVersion
    }

    /// <summary>
    /// Features switched by policy.
    /// </summary>
    public enum EFeatureName
    {
        UploadAddOn,
        RenewablePeriodFlow
    }

    /// <summary>
    /// Context a feature or state belongs to.
    /// </summary>
    public enum ELaunchContext
    {
        Agent,
        Plugin
    }

    /// <summary>
    /// Flows checked by the renewable-period control logic.
    /// </summary>
    public enum ERenewablePeriodFlow
    {
        UploadClickFeedClickFeed,
        UploadCollectionPeriodic,
        RenewablePeriodFlow
    }

    /// <summary>
    /// Reason sent with client info; the name is sent as text.
    /// </summary>
    public enum EClientInfoUploadReason
    {
        Periodic,
        DPP
    }

    /// <summary>
    /// Kinds of checksum record.
    /// </summary>
    public enum EDriverType
    {
        SupportAssist,
        SupportAssistCatalog
    }

    /// <summary>
    /// Severity of an alert.
    /// </summary>
    public enum ESeverity
    {
        None,
        Warning,
        Minor
    }

    /// <summary>
    /// Kinds of debug log a caller can ask for.
    /// </summary>
    public enum EDebugLogType
    {
        TorritixDataVaultLogs,
        DataVaultCrashDump,
        DataVaultMSIExecution,
        ESupportExecution,
        DownloadManager,
        PredictiveFailureProactiveEngine,
        ApplicationLog,
        SystemEventLog,
        TpmLogs,
        SysInfo,
        DupLogs,
        BDBLogs,
        DTH,
        SubAgentLogs,
        OsRecovery,
        SARemediation,
        CustomLogs,
        HardwareDiagSubAgent,
        CoreServicesClient
    }

    /// <summary>
    /// Values of the DebugType header; the names are sent as text.
    /// </summary>
    public enum EDebugLogHeaderType
    {
        AutoDep,
        RegistrationFailure,
        SiteConfigCallFailed,
        Ddv,
        DdvCrashDump,
        DdvMsiExec,
        DdvESupport,
        DesktopSettingUtilityLogs,
        EpsaLogs
    }

    /// <summary>
    /// Feature folders under the program data folder.
    /// </summary>
    public enum EFeaurePath
    {
        DiagFilePath,
        ClickFeedData,
        NavigationData,
        ServiceData,
        ClickFeedLogPath,
        ClickFeedDriverLogPath,
        ClickFeedMicroSurveyLogPath,
        MicroSurveyPath,
        ToolKitPath,
        BdbLogs,
        SubAgentLogPath,
        OsRecoveryLogPath,
        DiagnosticPath,
        LogPath,
        Clean,
        Hardware,
        Network,
        Performance,
        AntiVirus,
        Diy
    }

    /// <summary>
    /// Log folders of the sub-agents.
    /// </summary>
    public enum ESubAgentsPath
    {
        SARemediation,
        CoreServicesClient,
        HardwareDiagnosticsAdapter,
        HardwareDiagnosticExtension,
        PeripheralManager,
        TelemetryAccumulator,
        HardwareDiagnosticsSubAgent,
        OsRecovery,
        SupportAssistSubAgent,
        BDBAPISubAgent
    }

    /// <summary>
    /// Log folders of the remediation component.
    /// </summary>
    public enum ESaRemediationPath
    {
        PluginLog,
        DeployerLog,
        InstallerLog
    }

    /// <summary>
    /// Result files of the hardware diagnostics.
    /// </summary>
    public enum EHwDiagFileType
    {
        FullSysInfo,
        BaseFilingFile,
        PatchFile,
        DeltaPatchFile,
        ResponsebackFile
    }

    /// <summary>
    /// Suffix of a package folder.
    /// </summary>
    public enum EDirSuffix
    {
        None,
        Log,
        Optimization
    }

    /// <summary>
    /// Backend environment; parsed from InstallDetails.Build, anything unknown is SIT.
    /// </summary>
    public enum EEnvironmentType
    {
        SIT,
        UAT,
        PROD
    }

    /// <summary>
    /// How a scheduled job is triggered.
    /// </summary>
    public enum PrimaryTriggerCondition
    {
        DefaultFixedIntervalSchedule,
        DefaultRandomMinutesPeriodicSchedule
    }
}
