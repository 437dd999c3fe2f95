namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     This enum contains the different type of operations a Handler can Perform
    /// </summary>
    public enum DeviceOperationType
    {
        Do,
        Get,
        Set,
        Upload,
        Download,
        Reset,
        Restore,
        Backup,
        LLDP,
        Attributes,
        Mrp,
        Vlans,
        Ip,
        GET = Get,
        Read = Get,
        Configure = Set,
        SET = Set,
        Write = Set,
        DeviceWrite = Set,
        UPDATE = Set,
        RESTART = Set,
        DOWNLOAD = Set,
        PniDeviceFileUploadOperation = Set
    }
}
