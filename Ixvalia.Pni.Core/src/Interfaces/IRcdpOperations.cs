/*
 * RCDP device scan and IP-address setting, each bound to one network interface.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IRcdpOperations
    {
        void ScanDevices(INetworkInterface scanInterface);

        void SetIpAddress(INetworkInterface scanInterface, IDevice device);
    }
}
