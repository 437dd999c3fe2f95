/*
 * Character set codes, with zero meaning ASCII and one meaning EBCDIC.
 */
using System.Text;

namespace Ixvalia.Pni.Discovery.Packets
{
    public enum RpcCharacterSet
    {
        Ascii = 0,
        Ebcdic = 1
    }
}
