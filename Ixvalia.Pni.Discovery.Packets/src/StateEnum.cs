/*
 * Only Active, 1, is defined, so the default value zero matches no member.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    // references:
    //   - IEC 61158-6-10, 11.4.10.25.1 - Table 200
    public enum StateEnum
    {
        Active = 1
    }
}
