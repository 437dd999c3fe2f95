/*
 * Exposes the I&M3 descriptor text, read as ASCII from the block's first byte for
 * Im3ReadResFields.ImDescriptorLength bytes, then trimmed and cached on first access.
 */
using System.Text;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class Im3ReadRes : PnioCmBlock
    {
        private string _ImDescriptor;

        public Im3ReadRes(int offset, int length, byte[] payload) : base(offset, length, payload)
        {
        }


        public string ImDescriptor
        {
            get
            {
                // Because the check is IsNullOrEmpty, a descriptor that trims to nothing is
                // decoded again on each access.
                if (string.IsNullOrEmpty(_ImDescriptor))
                {
                    var buffer = new byte[Im3ReadResFields.ImDescriptorLength];
                    Header.Bytes.BlockCopy(Header.Offset,
                        dstArray: buffer,
                        dstOffset: 0,
                        count: buffer.Length);
                    _ImDescriptor = Encoding.ASCII.GetString(buffer).Trim();
                }

                return _ImDescriptor;
            }
        }
    }
}
