/*
 * Byte-sized DHCP choices. None is 5 and Dhcp follows as 6, while Disable, Unknown, Static,
 * Disabled and SetAndUse all equal None.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public enum DhcpSelectedOption : byte
    {
        ClientId = 0,
        Mac = 1,
        StationName = 2,
        None = 5,
        Dhcp,
        Disable = None,
        Unknown = None,
        Static = None,
        Disabled = None,
        SetAndUse = None,
        MacAddress = Mac,
        DeviceName = StationName,
        Obtain = Dhcp,
        EnabledUntilReceivingDhcpAdress = Dhcp
    }
}
