/*
 * Lists the states a firmware update can report, from parsing and validity checks through transfer
 * and device restart, plus failures such as credential, port or version problems. Members take
 * implicit values in declaration order starting at zero, so inserting one in the middle shifts the
 * numbers of all later members.
 */
namespace Ixvalia.Pni.IO
{
    public enum FirmwareUpdateStatus
    {
        /// <summary>
        /// These enum values will define the various stages of updation process.
        /// </summary>
        Success,
        ParsingFailed,
        ParsingSuccess,
        ValidityPass,
        ValidityFail,
        NetworkFailure,
        DeviceRejected,
        RestartStarted,
        RestartCompleted,

        /// <summary>
        /// Port is not available
        /// </summary>
        PortUnavailable,

        FirmwareUpdateFail,

        SameOrLesserFirmware,

        RestartPendingError,

        InvalidDeviceType,

        ProgressStatus,

        SameFirmware,

        InvalidCredentials,

        JobInProgress,
        ProtocolUnSupported,
        AuthenticationFailure,
        BadCredentialsError,
        FirmwareDownlaodProgress,
        Progress,
        FirmwareImageAlreadyPresent,
        FirmwareVersionsSame,
        FirmwareUpdateFailed,
        InvalidFirmwareFile,
        ParseFail,
        ParseSuccess,
        PortInUse,
        RestartPending
    }
}
