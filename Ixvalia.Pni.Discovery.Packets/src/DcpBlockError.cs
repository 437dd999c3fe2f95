/*
 * DCP block error codes; zero, Ok, marks success, and one through six give the failure reason.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum DcpBlockError
    {
        Ok = 0x00,
        OptionNotSupported = 0x01,
        SubOptionNotSupported = 0x02,
        SubOptionNotSet = 0x03,
        ResourceError = 0x04,
        SetNotPossible = 0x05,
        InOperationSetNotPossible = 0x06
    }
}
