/*
 * Names three parameter selections; All is zero and so the default.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum DeviceParamsTypes
    {
        All,
        DeviceName,
        DeviceIp
    }
}
