/*
 * Names extra device details; the last three members are aliases equal to Ssn, Mlfb and FwVersion.
 */
namespace Siemens.Rtls.Interfaces
{
    public enum AdditionalParameters
    {
        None,
        Ssn,
        Mlfb,
        FwVersion,
        DeviceType,
        SerialNumber = Ssn,
        MlfbNumber = Mlfb,
        FirmwareVersion = FwVersion,
    }
}
