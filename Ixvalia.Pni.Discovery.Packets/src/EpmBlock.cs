/*
 * Base for EPM parts: its header is the given offset and length within a payload buffer.
 */
using PacketDotNet;
using PacketDotNet.Utils;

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
