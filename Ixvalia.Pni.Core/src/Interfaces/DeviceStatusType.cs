/*
 * Device and job status codes, with many alias names mapped onto fifteen base values numbered 0 to
 * 14. Because aliases share a number, equality can't tell them apart, a switch can't list two
 * names of one value, and ToString may return any of the names for that value.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     This enum contains the possible status of a device.
    /// </summary>
    public enum DeviceStatusType
    {
        None,
        IpSetComplete,
        IpSetStatus,
        DeviceInValid,
        FirmwareUpdateComplete,
        FirmwareUpdateStatus,
        DeviceRestartComplete,
        DeviceRestartStatus,
        DeviceOperationsCompleted,
        AllDevicesOperationsCompleted,
        FileTransferComplete,
        FileTransferStatus,
        Going,
        NoChange,
        OperationFailed,
        /// <summary>
        /// Each alias takes its target's number. Success, Complete and Succeded are all 10, and
        /// Progress, StatusMessage and DeviceStatus are all 5.
        /// </summary>
        DeviceFileUploadSuccess = FileTransferComplete,
        DeviceFileUploadOngoing = FileTransferStatus,
        SaveFileFromDeviceFinished = FileTransferComplete,
        SaveFileFromDeviceWait = FileTransferStatus,
        Complete = FileTransferComplete,
        Success = FileTransferComplete,
        Succeded = FileTransferComplete,
        Progress = FirmwareUpdateStatus,
        StatusMessage = FirmwareUpdateStatus,
        NoStatus = None,
        DeviceCompleted = DeviceOperationsCompleted,
        AllOperationsCompleted = AllDevicesOperationsCompleted,
        DeviceRestarted = DeviceRestartComplete,
        DeviceRestarting = DeviceRestartStatus,
        PASS = IpSetComplete,
        INPROGRESS = IpSetStatus,
        Activated = FileTransferStatus,
        DeviceStatus = FirmwareUpdateStatus,
        JobState = DeviceOperationsCompleted,
        JobFinished = AllDevicesOperationsCompleted,
        GotFinished = FileTransferStatus,
        OperationFinished = DeviceOperationsCompleted,
        OperationCompleted = DeviceOperationsCompleted,
        OperationCompletedWithErrors = AllDevicesOperationsCompleted,
        DeviceStatusType_InProgress = DeviceRestartStatus,
        DeviceStatusType_RestartDevice_Progress = DeviceRestartStatus,
        DeviceStatusType_RestartDevice_Failed = OperationFailed,
        DeviceStatusType_RestartDevice_Complete = DeviceRestartComplete,
        /// <summary>
        /// Device and Network are given explicitly after OperationFailed (14), so their values 15
        /// and 16 coincide with no other name.
        /// </summary>
        Device = 15,
        Network = 16
    }
}
