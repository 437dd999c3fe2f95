/*
 * The only Profibus sub option is code 3, so the default value zero matches no member.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum ProfibusSubOption
    {
        ProfibusParameters = 0x03
    }
}
