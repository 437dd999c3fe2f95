using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
	/// <summary>
	/// Class to be used for DCP blocks which have pattern: Option | SubOption | Data Length
	/// </summary>
	public class PnDcpBlockAll : PnDcpBlock
    {
        public PnDcpBlockAll(DcpOption option, DcpSubOption subOption, ushort dcpBlockLength)
            : base(option, (byte)subOption, dcpBlockLength)
        {
        }

        /// <summary>
        /// Writes the four-byte header of a request block: option, sub option, then the length as a
        /// big-endian ushort. No payload follows.
        /// </summary>
        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, Endianness.BigEndian);
        }
    }
}
