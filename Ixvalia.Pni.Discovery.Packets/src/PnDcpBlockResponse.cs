/*
 * Parses and writes a DCP response block: three single bytes holding the response option, response
 * suboption and an error code, placed after the usual option, suboption and length header.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    using System.Diagnostics;
    using Ixvalia.Pni.Discovery.Packets.Extensions;

    [DebuggerDisplay("Option: {Option}, OptionBlock: {OptionBlock}, Blocklength: {DcpBlockLength}, Response: {Response}, ResponseSubOption: {ResponseSubOption}, BlockError: {BlockError}")]
    public class PnDcpBlockResponse : PnDcpBlock
    {
        private readonly byte[] _Payload;

        public PnDcpBlockResponse(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseValues();
        }

        public byte Response { get; private set; }

        public byte ResponseSubOption { get; private set; }

        public DcpBlockError BlockError { get; private set; }

        /// <summary>
        /// Writes 7 bytes. The length field is written as stored, not recomputed from the three
        /// body bytes.
        /// </summary>
        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, PacketDotNet.Utils.Converters.Endianness.BigEndian);
            bytes[offset++] = Response;
            bytes[offset++] = ResponseSubOption;
            bytes[offset++] = (byte)BlockError;
        }

        /// <summary>
        /// Uses the array indexer directly, so a payload shorter than 3 bytes throws
        /// IndexOutOfRangeException during construction.
        /// </summary>
        private void ParseValues()
        {
            Response = _Payload[Offset.Response];
            ResponseSubOption = _Payload[Offset.SubOption];
            // The byte is cast without range checks, so codes outside DcpBlockError's named
            // members are kept as plain numeric values.
            BlockError = (DcpBlockError)_Payload[Offset.BlockError];
        }

        private static class Offset
        {
            public const int Response = 0;
            public const int SubOption = 1;
            public const int BlockError = 2;
        }
    }
}
