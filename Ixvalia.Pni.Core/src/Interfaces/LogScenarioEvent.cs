/*
 * Names the events that log entries are tagged with, covering request handling, scans, I/O, device
 * configuration, user accounts, app settings, file servers and jobs. Members have no explicit
 * values, so the compiler numbers them from zero in declaration order: Started is 0 and
 * RequestProcessing is 12. Each alias near the end takes the value of the event it names, so the
 * alias and that event compare equal and are interchangeable.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Numbers depend only on declaration order, so inserting or reordering a member before the
    /// aliases shifts every later value, and any integer already stored or sent would then name a
    /// different event.
    /// </summary>
    public enum LogScenarioEvent
    {
        /// <summary>
        /// Started
        /// </summary>
        Started,
        /// <summary>
        /// Value 1; each following member is one higher, so Abort is 2 and Completed is 5.
        /// </summary>
        OtherInfo,
        Abort,
        Ignore,
        Waiting,
        Completed,
        RequestDataInvalid,
        SendingClientMessage,
        /// <summary>
        /// interface could be null or interface name is not filled
        /// </summary>
        InterfaceInvalid,
        /// <summary>
        /// Device List is empty
        /// </summary>
        NoDevicesSelected,
        NoFilesSelected,
        PcapNotInstalled,
        /// <summary>
        /// Value 12, which the aliases Server and RequestExecutionStarting share, so a value tagged
        /// with either of them is equal to this event.
        /// </summary>
        RequestProcessing,
        /// <summary>
        /// Value 13, shared by LoginTokenCreation and IsGeneralRequestIdentifier, so one switch
        /// cannot list Security and either alias as separate cases; the compiler rejects the
        /// duplicate case label.
        /// </summary>
        Security,
        PreRequisitesCheck,
        /// <summary>
        /// Value 15; ApplicationIntegrityVerificationSuccess resolves to it.
        /// </summary>
        IntegrityCheckSuccess,
        /// <summary>
        /// Value 16, shared by ApplicationIntegrityCheckError and
        /// ApplicationIntegrityVerificationFailed, so all three names compare equal.
        /// </summary>
        IntegrityCheckFailed,
        IOServiceNotInitialized,
        IOServiceInitialized,
        IODataSent,
        IOStatusReceived,
        /// <summary>
        /// Layer3ScanIpRange ( range 192.168.0.10- 192.168.0.200, interface Ethernet USB)
        /// </summary>
        Layer3ScanIpRange,
        /// <summary>
        /// L2 Scan started for device list
        /// </summary>
        DcpRcdpScanStarted,
        /// <summary>
        /// L2 Scan completed
        /// </summary>
        DcpRcdpScanCompleted,
        /// <summary>
        /// RTLS Scan started
        /// </summary>
        RtlsScanStarted,
        /// <summary>
        /// RTLS Scan completed
        /// </summary>
        RtlsScanCompleted,
        RtlsConfigurationsStarted,
        /// <summary>
        ///  Started layer 3 scan
        /// </summary>
        Layer3ScanStarted,
        /// <summary>
        /// Layer3ScanCompleted
        /// </summary>
        Layer3ScanCompleted,
        DeviceFound,
        BackgroundOperations,
        AllIMReadStarted,
        AllIMReadCompleted,
        AllSystemDataReadStarted,
        AllSystemDataReadCompleted,
        IMDataReadSuccess,
        IMDataReadFailed,
        SystemDataReadSuccess,
        SystemDataReadFailed,
        PausedBackgroundOperations,
        ResumingBackGroundOperations,
        CancelBackGroundOperations,
        /// <summary>
        /// Waiting for layet3 devices to appear
        /// </summary>
        Layer3StartWait,
        /// <summary>
        /// we have to wait till the device shows up on the pni with the new IP
        /// </summary>
        Layer3WaitingAfterIpChange,
        /// <summary>
        /// started again after IP change
        /// </summary>
        Layer3StartedAfterIpChange,
        Layer2ConfigurationsPresent,
        Layer3ConfigurationsPresent,
        ConfigurationNotification,
        ConfigurationSucess,
        ConfigurationFailed,
        ConfigurationAborted,
        DeviceConfigurationsCompleted,
        /// <summary>
        /// configurations with interface
        /// </summary>
        Layer2ConfigurationsStarted,
        /// <summary>
        /// configurations with ip address 
        /// </summary>
        Layer3ConfigurationsStarted,
        Layer2ConfigurationsCompleted,
        Layer3ConfigurationsCompleted,
        AllLayer2ConfigurationsStarted,
        AllLayer3ConfigurationsStarted,
        AllLayer2ConfigurationsCompleted,
        AllDeviceConfigurationsStarted,
        AllDevicesConfigurationsCompleted,
        DeviceConfigurationsStarted,
        AllLayer3ConfigurationsCompleted,
        DeviceUnreachable,
        /// <summary>
        /// UserAccountSecurity and SaveFavouriteMenus_Warning both alias this event, so those
        /// entries cannot be told apart by value.
        /// </summary>
        UnableToFindUser,
        PassworMismatch,
        UserLoginSuccess,
        UserLoginFailed,
        /// <summary>
        /// FetchingSystemLanguageComplete aliases this event.
        /// </summary>
        CurrentSystemLanguageFetched,
        AgreementDocumentOpened,
        HelpDocumentOpened,
        UserLanguageFetchSuccess,
        UserLanguageChangeSuccess,
        UserLanguageChangeFailed,
        UserDataUpdateSuccess,
        UserDataUpdateFailed,
        NewPasswordSameAsOld,
        /// <summary>
        /// UserPassword and UserPasswordChange both equal this value.
        /// </summary>
        ChangePasswordSuccess,
        /// <summary>
        /// UserPasswordChangeFailed and UserPasswordCloseFailed both equal this value.
        /// </summary>
        ChangePasswordFailed,
        /// <summary>
        /// AppSettingSaveException aliases this value, and AppSettingsUpdateSuccess aliases the
        /// next one.
        /// </summary>
        AppSettingsSaveFailed,
        AppSettingsSaveSuccess,
        /// <summary>
        /// AppSettingsManagement aliases this event, and AppSettingsFetchSuccess aliases the next
        /// one.
        /// </summary>
        NoExistingAppSettings,
        AppSettingsGetSuccess,
        /// <summary>
        /// Unknown_About_Message aliases this value, and OperationNotAccomplished aliases the next
        /// one.
        /// </summary>
        ProfinetNameConvertionSuccess,
        ProfinetNameConvertionFailed,
        /// <summary>
        /// LoadingRequestProcessing and LoadingRequestProcessingFailed alias this member and the
        /// next one.
        /// </summary>
        RequestProcessorAssemblyLoaded,
        RequestProcessorAssemblyLoadFailed,
        NonDefaultSnmpCredentialsUpdated,
        NonDefaultSshCredentialsUpdated,
        /// <summary>
        /// ConfigureDeviceListColumnComplete aliases this event.
        /// </summary>
        UserGridColumnPreferencesUpdated,
        UserFavouriteMenusUpdated,
        StartedInternalFileServer,
        StoppedInternlFileServer,
        CouldNotStartInternalFileServer,
        JobScheduled,
        JobCancelled,
        JobFinished,
        JobPaused,
        JobExtraDataReceived,
        BatchStarted,
        BatchCompleted,
        FileDownloadFailed,
        FileDownloadSuccess,
        // Names used by the parts: new events first, then aliases of the existing events they mean.
        AbortLayerOperations,
        /// <summary>
        /// Numbering carries on after FileDownloadSuccess and AbortLayerOperations, so every member
        /// added here gets a value above all earlier ones and leaves their numbers unchanged.
        /// </summary>
        ActionResultReceptionVerbose,
        AdaptTimeout,
        AddedDeviceForLaunchDeviceDiscovery,
        AllSystemDataReceived,
        BUSINESS_FLOW,
        CONFIGURATION_GET_CONFIGURATION,
        Cancelled,
        CancelledAllActionsForBackgroundHandler,
        CompleteAction,
        CompleteOperationManagerOperation,
        Dcp,
        DefaultLogScenario,
        Device,
        DeviceFileDownload_Fail,
        DeviceOperation,
        DiagnosisConnectComputeUnit,
        DiscardActionResult,
        DiscoveredLocator,
        Discovery,
        DiscoveryDcpImPacketIO,
        DiscoveryResponse,
        DontCare,
        Exception,
        ExecuteQueuedActions,
        ExecuteWithNextPriorityAction,
        /// <summary>
        /// Fail and Failed are two separate members with different values here, unlike in Status,
        /// where both are aliases of Error.
        /// </summary>
        Fail,
        Failed,
        FailedToScanAsNpcapNotInstalled,
        FailedToStartScanAsIOLayerIsNotInitialized,
        FailedToStartScanAsInterfaceInvalid,
        FiftySeven,
        FileDownload,
        Finish,
        Finished,
        FinishedLaunchDeviceDiscovery,
        FortyFour,
        FortyNine,
        FortyThree,
        FoundNextAvailableOperation,
        General,
        HandlingRtlsOperations,
        HandlingRtlsResults,
        IMDataReceived,
        IOOperationManager,
        Icmp,
        IcmpStart,
        IgnoreBecauseIsInValid,
        IgnoredDeviceForLaunchDeviceDiscovery,
        IgnoredLaunchDeviceDiscoveryCallbackAsOperationsPaused,
        IgnoredSystemDataFetchStatusAsOperationsPaused,
        IncompleteServerInformation,
        InitializeIOActionState,
        Initialized,
        InputParameterValidation,
        Job,
        JobExecution_ProcessStarting,
        L2End,
        L2Start,
        L3Start,
        LaunchDeviceDiscoveryCompleted,
        Method,
        Misc,
        MissingDeviceInformation,
        NetworkManagement,
        NoInterfaceFoundToRunService,
        NotApplicable,
        Notification,
        ObjectOperations,
        One,
        OperationActionsCompleted,
        OperationEvent,
        OperationFailed,
        OperationSuccessful,
        OperationsComplete,
        Paused,
        PerformOperationsOnDevice,
        ProcessOperation,
        Processing,
        ReadImDataCompleted,
        ReadImDataCompletedForDevice,
        ReadImDataStarted,
        ReceivedDevice,
        ReceivedIMDataStatus,
        ReceivedStatus,
        RemovingPendingSystemData,
        Request,
        Resumed,
        ResumedSystemDataFetch,
        RetryActionWithException,
        RtlsScanCompetedAndReceivedInNetworkDiscoveryHandler,
        ScanStatusReceivedScanDisabled,
        SendingCompleteSystemDataInfo,
        SendingPartialIMDataInfo,
        SendingPartialSystemDataInfo,
        ServerAction_RequestProcessed,
        ServerAction_RequestReceived,
        Start,
        StartNewOperation,
        StartedLaunchDeviceDiscoveryOperation,
        StartedScan,
        Success,
        TaskStatus,
        TestAuxillaryData,
        /// <summary>
        /// Undef and Unknown are distinct members, not aliases, so they compare unequal.
        /// </summary>
        Undef,
        Unit,
        Unknown,
        UpdateChangePasswordOperation,
        UpdatedDeviceFamily,
        UpdatingIpAddressForPendingDevice,
        UseNewLogCredentials,
        User1,
        /// <summary>
        /// Aliases start here; they take an existing member's value and do not move the numbering
        /// on. Because several names share one value, Enum.ToString on such a value may return any
        /// of those names, so the text of a log entry can show either the alias or the event it
        /// names.
        /// </summary>
        AppSettingSaveException = AppSettingsSaveFailed,
        AppSettingsFetchSuccess = AppSettingsGetSuccess,
        AppSettingsManagement = NoExistingAppSettings,
        AppSettingsUpdateSuccess = AppSettingsSaveSuccess,
        ApplicationIntegrityCheckError = IntegrityCheckFailed,
        ApplicationIntegrityVerificationFailed = IntegrityCheckFailed,
        ApplicationIntegrityVerificationSuccess = IntegrityCheckSuccess,
        ApplicationPreRequisite = PreRequisitesCheck,
        ConfigureDeviceListColumnComplete = UserGridColumnPreferencesUpdated,
        FetchingSystemLanguageComplete = CurrentSystemLanguageFetched,
        IPv4ListImportFile = Layer3ScanIpRange,
        IsGeneralRequestIdentifier = Security,
        LoadingRequestProcessing = RequestProcessorAssemblyLoaded,
        LoadingRequestProcessingFailed = RequestProcessorAssemblyLoadFailed,
        LoginTokenCreation = Security,
        OpenLicenseAgreement = AgreementDocumentOpened,
        OpenOnlineHelp = HelpDocumentOpened,
        OperationNotAccomplished = ProfinetNameConvertionFailed,
        RequestExecutionStarting = RequestProcessing,
        SaveFavouriteMenus_Updated = UserFavouriteMenusUpdated,
        SaveFavouriteMenus_Warning = UnableToFindUser,
        /// <summary>
        /// Equals RequestProcessing, as RequestExecutionStarting does, so all three are the same
        /// value, 12.
        /// </summary>
        Server = RequestProcessing,
        Unknown_About_Message = ProfinetNameConvertionSuccess,
        UpdatingNonDefaultSnmpCredentialsComplete = NonDefaultSnmpCredentialsUpdated,
        UpdatingNonDefaultSshCredentialsComplete = NonDefaultSshCredentialsUpdated,
        UserAccountSecurity = UnableToFindUser,
        UserDataClose = UserLanguageChangeFailed,
        UserLanguage = UserLanguageChangeSuccess,
        UserLanguageFetch = UserLanguageFetchSuccess,
        UserLogin = UserLoginSuccess,
        UserPassword = ChangePasswordSuccess,
        UserPasswordChange = ChangePasswordSuccess,
        UserPasswordChangeFailed = ChangePasswordFailed,
        UserPasswordCloseFailed = ChangePasswordFailed,
        /// <summary>
        /// Last alias, equal to NewPasswordSameAsOld; nothing after it takes a new number.
        /// </summary>
        UserPasswordSameAsOld = NewPasswordSameAsOld
    }
}
