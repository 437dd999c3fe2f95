/*
 * SNMP operation codes zero to four; None, zero, is the default.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum SnmpOperation
    {
        None = 0x00,
        IpAddress = 0x01,
        SystemName = 0x02,
        ImData = 0x03,
        FlashLed = 0x04
    }
}
