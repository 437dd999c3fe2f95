/*
 * Exposes the two ASCII text fields of an I&M1 read response. The function tag starts at the
 * block's first byte and the location tag at Im1ReadResFields.ImTagLocationPosition, each with the
 * length taken from Im1ReadResFields. Both are decoded on first access and cached.
 */
using System.Text;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class Im1ReadRes : PnioCmBlock
    {
        private string _ImTagFunction;
        private string _ImTagLocation;

        public Im1ReadRes(int offset, int length, byte[] payload) : base(offset, length, payload)
        {
        }


        public string ImTagFunction
        {
            get
            {
                // A cached empty string counts as unset, so an all-space field is decoded again
                // each time it is read.
                if (string.IsNullOrEmpty(_ImTagFunction))
                {
                    var buffer = new byte[Im1ReadResFields.ImTagFunctionLength];
                    Header.Bytes.BlockCopy(Header.Offset,
                        dstArray: buffer,
                        dstOffset: 0,
                        count: buffer.Length);
                    // Surrounding spaces are trimmed, so a fully space-padded tag comes back as an
                    // empty string.
                    _ImTagFunction = Encoding.ASCII.GetString(buffer).Trim();
                }

                return _ImTagFunction;
            }
        }

        public string ImTagLocation
        {
            get
            {
                if (string.IsNullOrEmpty(_ImTagLocation))
                {
                    var buffer = new byte[Im1ReadResFields.ImTagLocationLength];
                    Header.Bytes.BlockCopy(Header.Offset + Im1ReadResFields.ImTagLocationPosition,
                        dstArray: buffer,
                        dstOffset: 0,
                        count: buffer.Length);
                    _ImTagLocation = Encoding.ASCII.GetString(buffer).Trim();
                }

                return _ImTagLocation;
            }
        }
    }
}
