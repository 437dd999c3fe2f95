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
        FileTransferStatus
    }
}
