/*
 * Control sub option codes one to six; FactoryReset equals 6, the same value as
 * ResetToProfinetDefault, not ResetToFactory's 5.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum DcpControlSubOption
    {
        Start = 1,
        Stop = 2,
        Signal = 3,
        Response = 4,
        ResetToFactory = 5,
        ResetToProfinetDefault = 6,
        FactoryReset = ResetToProfinetDefault
    }
}
