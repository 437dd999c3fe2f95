/*
 * Holds a station name, either parsed from a received payload or built for sending. Both paths
 * fill NameOfStationBytes, which WriteToByteArray uses for the written length, the name bytes and
 * the pad byte. The sending constructor also copies the qualifier into BlockInfo so that the write
 * emits it in that slot.
 */
using System;
using System.Text;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// DCP block for reading and writing the name of station
    /// </summary>
    public class PnDcpBlockNameOfStation : PnDcpBlock
    {
        private readonly byte[] _Payload;

        public PnDcpBlockNameOfStation(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseBlocks();
        }

        /// <summary>
        /// Constructor used when saving data on controller
        /// </summary>
        public PnDcpBlockNameOfStation(DcpOption option, byte subOption, ushort dcpBlockLength, ushort blockQualifier, string nameOfStation) 
            : base(option, subOption, dcpBlockLength % 2 == 0 ? dcpBlockLength : (ushort)(dcpBlockLength + 1))
        {
            // DcpBlockLength was already rounded up to even in the base call, so 9 becomes 10.
            BlockQualifier = blockQualifier;
            BlockInfo = blockQualifier;
            NameOfStation = nameOfStation;
            NameOfStationBytes = Encoding.UTF8.GetBytes(nameOfStation);
        }

        public ushort BlockInfo { get; private set; }
        public ushort BlockQualifier { get; private set; }
        public string NameOfStation { get; private set; }
        public byte[] NameOfStationBytes { get; private set; }

        private static class DataLength
        {
            public const int BlockInfo = 2;
        }

        private static class Offset
        {
            public const int BlockInfo = 0;
            public const int NameOfStation = 2;
        }

        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            //- block length
            bytes.Write(offset, (ushort)(NameOfStationBytes.Length + 2), Endianness.BigEndian);
            // The length field just written is the name byte count plus two for BlockInfo, not
            // DcpBlockLength. This Write overload takes no ref, so offset is advanced by hand
            // after each field.
            offset += 2;
            bytes.Write(offset, BlockInfo, Endianness.BigEndian);
            offset += 2;
            ByteArrayExtensions.BlockCopy(NameOfStationBytes, 0, bytes, offset, NameOfStationBytes.Length);
            offset += NameOfStationBytes.Length;
            // An odd name byte count gets a zero pad byte. A 5-byte name writes a length of 7 and
            // 12 bytes in all.
            if (NameOfStationBytes.Length % 2 == 1)
            {
                bytes[offset++] = 0;
            }
        }

        private void ParseBlocks()
        {
            BlockInfo = _Payload.ReadUShort(Offset.BlockInfo, Endianness.BigEndian);
            // The name length is the declared length minus the two block-info bytes, capped by
            // what the payload holds after offset 2. For example, declared 9 with a 10-byte
            // payload reads 7 bytes.
            int nameLength = Math.Max(0, Math.Min(DcpBlockLength - DataLength.BlockInfo, _Payload.Length - Offset.NameOfStation));
            NameOfStationBytes = nameLength > 0
                ? _Payload.ReadBytes(Offset.NameOfStation, nameLength)
                : new byte[0];
            // Decoded as UTF-8, the same encoding the sending constructor uses to build the bytes.
            NameOfStation = Encoding.UTF8.GetString(NameOfStationBytes);
        }
    }
}
