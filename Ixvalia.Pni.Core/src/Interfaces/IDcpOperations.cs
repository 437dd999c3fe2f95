/*
 * DCP device scan and IP-address setting, each run on a chosen network interface.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IDcpOperations
    {
        void ScanDevices(INetworkInterface networkInterface);

        void SetIpAddressDcp(INetworkInterface networkInterface, IDevice device);
    }
}
