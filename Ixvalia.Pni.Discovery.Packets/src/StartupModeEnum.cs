/*
 * Startup mode codes; zero, Legacy, is the default value.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    // references:
    //   - IEC 61158-6-10, 11.4.10.10.1 - Table 191
    public enum StartupModeEnum
    {
        Legacy = 0,
        Advanced = 1
    }
}
