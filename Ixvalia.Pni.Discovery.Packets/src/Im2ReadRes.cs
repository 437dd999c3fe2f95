/*
 * Exposes the I&M2 date text, read as ASCII from the block's first byte for
 * Im2ReadResFields.ImDateLength bytes, then trimmed and cached on first access.
 */
using System.Text;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class Im2ReadRes : PnioCmBlock
    {
        private string _ImDate;

        public Im2ReadRes(int offset, int length, byte[] payload) : base(offset, length, payload)
        {
        }


        public string ImDate
        {
            get
            {
                // An empty result is not kept as cached, so a blank date is decoded again on every
                // read.
                if (string.IsNullOrEmpty(_ImDate))
                {
                    var buffer = new byte[Im2ReadResFields.ImDateLength];
                    Header.Bytes.BlockCopy(Header.Offset,
                        dstArray: buffer,
                        dstOffset: 0,
                        count: buffer.Length);
                    _ImDate = Encoding.ASCII.GetString(buffer).Trim();
                }

                return _ImDate;
            }
        }
    }
}
