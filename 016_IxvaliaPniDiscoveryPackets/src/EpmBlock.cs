using PacketDotNet0200;
using PacketDotNet0200.Utils;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class EpmBlock : Packet
    {
        public EpmBlock(int offset, int length, byte[] payload)
        {
            Header = new ByteArraySegment(payload, offset, length);
        }
    }
}
