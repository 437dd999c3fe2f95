/*
 * Bus profile codes zero to three, with Dp, zero, as the default.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum ProfinetBusProfile
    {
        Dp = 0,
        Standard = 1,
        UniversalDpFms = 2,
        UserDefined = 3
    }
}
