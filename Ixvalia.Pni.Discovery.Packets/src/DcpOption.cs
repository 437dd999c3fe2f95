/*
 * DCP option codes with several alias names; because aliases share values, Enum.ToString may print
 * any name of a shared value, for example 1 as Ip, IP or DcpIpOption.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum DcpOption
    {
        Reserved = 0,
        Reserved1 = Reserved,
        Ip = 1,
        DeviceProperties = 2,
        Dhcp = 3,
        Reserved4 = 4,
        Control = 5,
        DeviceInitiative = 6,
        ProfibusOption = 129,
        All = 255,
        IP = Ip,
        DcpIpOption = Ip,
        DcpDeviceOption = DeviceProperties,
        DHCP = Dhcp,
        ControlClass = Control,
        ManufacturerSpecific = 128
    }
}
