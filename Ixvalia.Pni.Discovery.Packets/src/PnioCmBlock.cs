using PacketDotNet;
using PacketDotNet.Utils;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Base of the PNIO CM blocks: a view on length bytes of payload from offset.
    /// </summary>
    public class PnioCmBlock : Packet
    {
        public PnioCmBlock(int offset, int length, byte[] payload)
        {
            Header = new ByteArraySegment(payload, offset, length);
        }

        /// <summary>
        /// Copies the block's bytes as they stand and advances the offset past them.
        /// </summary>
        public virtual void WriteToByteArray(byte[] bytes, ref int offset)
        {
            Header.Bytes.BlockCopy(Header.Offset, bytes, offset, Header.Length);
            offset += Header.Length;
        }
    }
}
