namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Common base of the parsed firmware file data (Scalance, ROS, ROX).
    /// </summary>
    public interface IFirmwareFileData
    {
    }
}
