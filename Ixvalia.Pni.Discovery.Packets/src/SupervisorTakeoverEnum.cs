/*
 * Supervisor takeover values; zero, the default, means NotAllowed.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    // references:
    //   - IEC 61158-6-10, 11.4.10.14.1 - Table 194
    public enum SupervisorTakeoverEnum
    {
        NotAllowed = 0,
        Allowed = 1
    }
}
