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
        Download
    }
}
