/*
 * Device property sub option codes one to seven, so the default value zero matches no member.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum DcpDevicePropsSubOption
    {
        ManufacturerSpecific = 1,
        NameOfStation = 2, // device's alias
        DeviceId = 3,
        DeviceRole = 4,
        DeviceOptions = 5,
        AliasNameOptions = 6,
        DeviceInstance = 7,
        /// <summary>
        /// DeviceVendor and TypeOfStation both equal 1, the same value as ManufacturerSpecific.
        /// </summary>
        DeviceVendor = ManufacturerSpecific,
        TypeOfStation = ManufacturerSpecific,
        AliasName = AliasNameOptions
    }
}
