/*
 * Holds a DCP block made of a big-endian 16-bit block qualifier followed by a variable-length byte
 * run. It is built either by splitting a received payload or from a qualifier and data supplied by
 * the caller, then written as header, qualifier and data.
 */
using System;
using System.Diagnostics;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    [DebuggerDisplay("Option: {Option}, OptionBlock: {OptionBlock}, Blocklength: {DcpBlockLength}, BlockqQaulifier: {BlockQualifier}, Data: {Data}")]
    public class PnDcpBlockSignal : PnDcpBlock
    {


        /// <summary>
        /// The qualifier takes the first 2 bytes and Data gets the rest, payload.Length − 2 bytes.
        /// A 5-byte payload yields 3 data bytes.
        /// </summary>
        public PnDcpBlockSignal(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            BlockQualifier = payload.ReadUShort(Offset.BlockQualifier, PacketDotNet.Utils.Converters.Endianness.BigEndian);
            Data = payload.ReadBytes(Offset.Data, (payload.Length - 2));
        }


        /// <summary>
        /// The data array is stored as the same reference, so later changes by the caller show up
        /// in Data and in what gets written.
        /// </summary>
        public PnDcpBlockSignal(DcpOption option, byte subOption, ushort dcpBlockLength, ushort blockQualifier, byte[] data) 
            : base(option, subOption, dcpBlockLength)
        {
            BlockQualifier = blockQualifier;
            Data = data;
        }

        public ushort BlockQualifier { get; }

        public byte[] Data { get; }



        /// <summary>
        /// Writes 6 + Data.Length bytes. DcpBlockLength is written as stored, so the caller must
        /// keep it consistent with Data.
        /// </summary>
        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, PacketDotNet.Utils.Converters.Endianness.BigEndian);
            bytes.Write(ref offset, BlockQualifier, PacketDotNet.Utils.Converters.Endianness.BigEndian);
            Array.Copy(Data, 0, bytes, offset, Data.Length);
            offset += Data.Length;
        }

        private static class Offset
        {
            public const int BlockQualifier = 0;
            public const int Data = BlockQualifier + sizeof(ushort);
        }
    }
}
