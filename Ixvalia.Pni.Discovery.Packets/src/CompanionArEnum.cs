/*
 * Companion AR codes; zero marks a single AR, and one and two mark companion AR cases.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    // references:
    //   - IEC 61158-6-10, 11.4.10.3.1 - Table 177
    public enum CompanionArEnum
    {
        SingleAr = 0,
        CompanionArPair = 1,
        CompanionAr1 = 2
    }
}
