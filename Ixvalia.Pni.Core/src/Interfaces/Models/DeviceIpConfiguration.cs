/*
 * Plain data holder for a device's IP address, subnet mask, gateway and router use, plus DHCP
 * enablement, the selected DHCP option and a client id.
 */
namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class DeviceIpConfiguration
    {
        #region Public Fields
        
        public string IpAddress { get; set; }

        public string SubnetMask { get; set; }
        public string Gateway { get; set; }
        public bool UseRouter { get; set; }

        public bool IsDhcpEnabled { get; set; }

        public DhcpSelectedOption DhcpSelectedOption { get; set; }

        public string ClientId { get; set; }
        #endregion
    }
}
