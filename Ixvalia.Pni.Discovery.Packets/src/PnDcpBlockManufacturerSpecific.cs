/*
 * Decodes a vendor-defined block whose payload is a block-info word followed by free-form text.
 * The text is decoded as UTF-8, stripped of zero characters and trimmed into DeviceVendorValue.
 * The raw payload is kept so the write path can copy the exact bytes back. Reading and writing
 * compute the text length the same way.
 */
using System;
using System.Text;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
	/// <summary>
	/// DCP block for reading Device Vendor Value
	/// </summary>
    public class PnDcpBlockManufacturerSpecific : PnDcpBlock
    {
        private readonly byte[] _Payload;

        internal PnDcpBlockManufacturerSpecific(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseValues();
        }

        public ushort BlockInfo { get; private set; }
        public string DeviceVendorValue { get; private set; }

        private static class Offset
        {
            public const int BlockInfo = 0;
            public const int DeviceVendorValue = 2;
        }

        private static class DataLength
        {
            public const int BlockInfo = 2;
        }

        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, Endianness.BigEndian);
            bytes.Write(ref offset, BlockInfo, Endianness.BigEndian);
            // The raw payload bytes are copied back rather than the cleaned string. The copy count
            // is the same raw byte count that was read when the value was parsed.
            int vendorValueLength = Math.Max(0, Math.Min(DcpBlockLength, _Payload.Length) - Offset.DeviceVendorValue);
            ByteArrayExtensions.BlockCopy(_Payload, Offset.DeviceVendorValue, bytes, offset, vendorValueLength);
            // Advancing by the copied count leaves offset just past this block for the next
            // writer.
            offset = offset + vendorValueLength;
        }

        private void ParseValues()
        {
            BlockInfo = _Payload.ReadUShort(Offset.BlockInfo, Endianness.BigEndian);
            // The declared length is taken to cover both block info and text, so two is
            // subtracted. For example, declared 10 with a 12-byte payload gives 8 text bytes, and
            // a declared length under 2 gives none.
            int vendorValueLength = Math.Max(0, Math.Min(DcpBlockLength, _Payload.Length) - Offset.DeviceVendorValue);
            var deviceVendorValue = vendorValueLength > 0
                ? _Payload.ReadBytes(Offset.DeviceVendorValue, vendorValueLength)
                : new byte[0];
            DeviceVendorValue = ValidateString(Encoding.UTF8.GetString(deviceVendorValue));
        }

        private string ValidateString(string originalString)
        {
            // Zero characters are removed before trimming, so padding between or after words does
            // not remain.
            return originalString.Replace("\0", string.Empty).Trim();
        }
    }
}
