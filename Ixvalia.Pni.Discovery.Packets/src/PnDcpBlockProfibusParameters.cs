/*
 * Holds one DCP block of PROFIBUS bus parameters, built either by parsing a received payload or
 * from values the caller supplies. The parsing constructor fills every property straight from the
 * payload. The value constructor sets fixed qualifier, OUI and syntax fields, then derives the
 * remaining fields from the timing inputs. WriteToByteArray emits option, suboption and block
 * length, then the fields in the order the nested Offset class lays out, with the mixed endianness
 * ParseValues expects.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    using System;
    using Ixvalia.Pni.Discovery.Packets.Extensions;

    public class PnDcpBlockProfibusParameters : PnDcpBlock
    {
        /// <summary>
        /// Value stored in NumberMasterCl2Allowed when the block is built from values rather than
        /// parsed.
        /// </summary>
        private const byte NumberMasterCl2AllowedConst = 255;
        /// <summary>
        /// Value stored in TreportSend when the block is built from values rather than parsed.
        /// </summary>
        private const byte ReportSendConst = 0;
        /// <summary>
        /// Block body that Offset indexes from zero, starting at the block qualifier: the same
        /// layout WriteToByteArray emits after the length field.
        /// </summary>
        private readonly byte[] _Payload;

        /// <summary>
        /// Parsing constructor: reads offsets 0 through 32, so the payload must span 33 bytes.
        /// dcpBlockLength is stored as given and is not checked against the payload size.
        /// </summary>
        public PnDcpBlockProfibusParameters(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseValues();
        }

        /// <summary>
        /// Value constructor: every input must be assigned before CalculateAdditionalValues runs,
        /// because it reads RetryLimit, Ttr, Tsl, HighestAddress, GapFactor and TransmissionRate.
        /// dcpBlockLength is passed through as given, not computed.
        /// </summary>
        public PnDcpBlockProfibusParameters(DcpOption option, byte subOption, ushort dcpBlockLength, ProfinetBusProfile busProfile, byte address, ProfibusBaudrate baudrate, ushort tsl, ushort tsdrMin, ushort tsdrMax, byte tqui, byte tset, uint ttr, byte gapFactor, byte highestAddress, byte retryLimit)
            : base(option, subOption, dcpBlockLength)
        {
            BlockQualifier = 0x0001;
            ManufacturerOui = (UInt24)0x080006;
            SyntaxId = 0x0001;
            BusProfile = busProfile;
            Address = address;
            TransmissionRate = baudrate;
            Tsl = tsl;
            TsdrMin = tsdrMin;
            TsdrMax = tsdrMax;
            Tqui = tqui;
            Tset = tset;
            Ttr = ttr;
            GapFactor = gapFactor;
            HighestAddress = highestAddress;
            RetryLimit = retryLimit;
            CalculateAdditionalValues();
        }

        public ushort BlockQualifier { get; private set; }

        public UInt24 ManufacturerOui { get; private set; }

        public ushort SyntaxId { get; private set; }

        public ProfinetBusProfile BusProfile { get; private set; }

        /// <summary>
        /// Parsed from the payload, or fixed by NumberMasterCl2AllowedConst in the value
        /// constructor.
        /// </summary>
        public byte NumberMasterCl2Allowed { get; private set; }

        public byte Address { get; private set; }

        public ProfibusBaudrate TransmissionRate { get; private set; }

        public ushort Tsl { get; private set; }

        public ushort TsdrMin { get; private set; }

        public ushort TsdrMax { get; private set; }

        public byte Tqui { get; private set; }

        public byte Tset { get; private set; }

        public uint Ttr { get; private set; }

        public byte GapFactor { get; private set; }

        public byte HighestAddress { get; private set; }

        public byte RetryLimit { get; private set; }

        /// <summary>
        /// Parsed, or derived as the smaller of 2 and RetryLimit.
        /// </summary>
        public byte RetryCtrToken { get; private set; }

        /// <summary>
        /// Parsed, or derived by CalculateInRing in units of a tenth of the TBit2Time result.
        /// </summary>
        public ushort TbusControlInRing { get; private set; }

        public ushort TbusControlOutRing { get; private set; }

        public ushort TreportSend { get; private set; }

        /// <summary>
        /// Needs 37 free bytes from offset: 4 for option, suboption and length, then 33 for the
        /// body. SyntaxId and all later multi-byte fields are little-endian, while the length,
        /// qualifier and OUI are big-endian.
        /// </summary>
        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            bytes.Write(ref offset, DcpBlockLength, PacketDotNet.Utils.Converters.Endianness.BigEndian);
            bytes.Write(ref offset, BlockQualifier, PacketDotNet.Utils.Converters.Endianness.BigEndian);
            bytes.Write(ref offset, ManufacturerOui, PacketDotNet.Utils.Converters.Endianness.BigEndian);
            bytes.Write(ref offset, SyntaxId, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            bytes[offset++] = (byte)BusProfile;
            bytes[offset++] = NumberMasterCl2Allowed;
            bytes[offset++] = Address;
            bytes[offset++] = (byte)TransmissionRate;
            bytes.Write(ref offset, Tsl, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            bytes.Write(ref offset, TsdrMin, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            bytes.Write(ref offset, TsdrMax, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            bytes[offset++] = Tqui;
            bytes[offset++] = Tset;
            bytes.Write(ref offset, Ttr, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            bytes[offset++] = GapFactor;
            bytes[offset++] = HighestAddress;
            bytes[offset++] = RetryLimit;
            bytes[offset++] = RetryCtrToken;
            bytes.Write(ref offset, TbusControlInRing, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            bytes.Write(ref offset, TbusControlOutRing, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            bytes.Write(ref offset, TreportSend, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
        }

        /// <summary>
        /// Each read mirrors a write in WriteToByteArray with the same endianness, so a parsed
        /// block re-serializes to the same layout.
        /// </summary>
        private void ParseValues()
        {
            BlockQualifier = _Payload.ReadUShort(Offset.BlockQualifier, PacketDotNet.Utils.Converters.Endianness.BigEndian);
            ManufacturerOui = _Payload.ReadUInt24(Offset.ManufacturerOui, PacketDotNet.Utils.Converters.Endianness.BigEndian);
            SyntaxId = _Payload.ReadUShort(Offset.SyntaxId, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            BusProfile = (ProfinetBusProfile)_Payload.ReadByte(Offset.ProfileId);
            NumberMasterCl2Allowed = _Payload.ReadByte(Offset.NumberMasterCl2Allowed);
            Address = _Payload.ReadByte(Offset.Address);
            TransmissionRate = (ProfibusBaudrate)_Payload.ReadByte(Offset.TransmissionRate);
            // A raw rate byte of 10 is replaced by FortyFivePointFourFiveKbps, so a later write
            // emits that member's value.
            if ((byte)TransmissionRate == 10)
            {
                TransmissionRate = ProfibusBaudrate.FortyFivePointFourFiveKbps;
            }

            Tsl = _Payload.ReadUShort(Offset.Tsl, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            TsdrMin = _Payload.ReadUShort(Offset.TsdrMin, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            TsdrMax = _Payload.ReadUShort(Offset.TsdrMax, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            Tqui = _Payload.ReadByte(Offset.Tqui);
            Tset = _Payload.ReadByte(Offset.Tset);
            Ttr = _Payload.ReadUInt(Offset.Ttr, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            GapFactor = _Payload.ReadByte(Offset.GapFactor);
            HighestAddress = _Payload.ReadByte(Offset.HighestAddress);
            RetryLimit = _Payload.ReadByte(Offset.RetryLimit);
            RetryCtrToken = _Payload.ReadByte(Offset.RetryCtrToken);
            TbusControlInRing = _Payload.ReadUShort(Offset.TbusControlInRing, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            TbusControlOutRing = _Payload.ReadUShort(Offset.TbusControlOutRing, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
            TreportSend = _Payload.ReadUShort(Offset.TreportSend, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
        }

        /// <summary>
        /// Derives the fields the value constructor does not take. Example: RetryLimit 1 gives
        /// RetryCtrToken 1, and RetryLimit 5 gives 2.
        /// </summary>
        private void CalculateAdditionalValues()
        {
            NumberMasterCl2Allowed = NumberMasterCl2AllowedConst;
            TreportSend = ReportSendConst;
            RetryCtrToken = Math.Min((byte)2, RetryLimit);
            TbusControlInRing = (ushort)CalculateInRing();
            TbusControlOutRing = (ushort)CalculateOutRing();
        }

        /// <summary>
        /// Takes the larger of 3·Ttr and (9 + 3·HighestAddress)·Tsl as a bit count, then the larger
        /// of that and a term built from the enum's numeric value. TBit2Time turns it into a time,
        /// and the result is divided by 10 and truncated. Example: Ttr 1000, HighestAddress 126 and
        /// Tsl 100 give max(3000, 38700) = 38700. At ThreeMbps, with the enum term smaller, that is
        /// 38700·1000/3000000 = 12.9, then 1.29, so 1.
        /// </summary>
        private int CalculateInRing()
        {
            var val1 = (int) Math.Max(3 * Ttr, (9 + 3 * HighestAddress) * Tsl);
            return (int)(TBit2Time(Math.Max(val1, 50 * (int)TransmissionRate / 1000), TransmissionRate) / 10f);
        }

        private int CalculateOutRing()
        {
            // The cast to int happens before the division by 10, so both steps truncate. Example:
            // GapFactor 10, HighestAddress 126 and Ttr 1000 give 136000. At ThreeMbps that is
            // 45.33, then 45, then 4.
            return (int) TBit2Time(Math.Max(CalculateInRing(), (int)((GapFactor + HighestAddress)*Ttr)), TransmissionRate) / 10;
        }

        /// <summary>
        /// Returns bitValue·1000 divided by the bit rate named by the case, which is milliseconds
        /// if bitValue counts bits. Unknown yields 0, and any enum value not listed yields 255.
        /// </summary>
        private float TBit2Time(int bitValue, ProfibusBaudrate baudrate)
        {
            float divisor;
            switch (baudrate)
            {
                case ProfibusBaudrate.NinePointSixKbps:
                    divisor = 9600.0f;
                    break;
                case ProfibusBaudrate.NineteenPointTwoKbps:
                    divisor = 19200.0f;
                    break;
                case ProfibusBaudrate.FortyFivePointFourFiveKbps:
                    divisor = 45450.0f;
                    break;
                case ProfibusBaudrate.NinetyThreePointSevenFiveKbps:
                    divisor = 93750.0f;
                    break;
                case ProfibusBaudrate.OneEightySevenPointFiveKbps:
                    divisor = 187500.0f;
                    break;
                case ProfibusBaudrate.FiveHundredKbps:
                    divisor = 500000.0f;
                    break;
                case ProfibusBaudrate.OnePointFiveMbps:
                    divisor = 1500000.0f;
                    break;
                case ProfibusBaudrate.ThreeMbps:
                    divisor = 3000000.0f;
                    break;
                case ProfibusBaudrate.SixMbps:
                    divisor = 6000000.0f;
                    break;
                case ProfibusBaudrate.TwelveMbps:
                    divisor = 12000000.0f;
                    break;
                case ProfibusBaudrate.Unknown:
                    divisor = 0.0f;
                    break;
                default:
                    return (255.0f);
            }

            // Guards the Unknown case, whose divisor is 0, against division by zero.
            if ((int)divisor != 0)
            {
                return (bitValue*1000.0f/divisor);
            }

            return 0.0f;
        }

        /// <summary>
        /// Each offset is the previous one plus that field's size. The OUI takes 3 bytes as a
        /// UInt24, and the last field ends at byte 33.
        /// </summary>
        private static class Offset
        {
            public const int BlockQualifier = 0;
            public const int ManufacturerOui = BlockQualifier + sizeof(ushort);
            public const int SyntaxId = ManufacturerOui + 3;
            public const int ProfileId = SyntaxId + sizeof(ushort);
            public const int NumberMasterCl2Allowed = ProfileId + sizeof(byte);
            public const int Address = NumberMasterCl2Allowed + sizeof(byte);
            public const int TransmissionRate = Address + sizeof(byte);
            public const int Tsl = TransmissionRate + sizeof(byte);
            public const int TsdrMin = Tsl + sizeof(ushort);
            public const int TsdrMax = TsdrMin + sizeof(ushort);
            public const int Tqui = TsdrMax + sizeof(ushort);
            public const int Tset = Tqui + sizeof(byte);
            public const int Ttr = Tset + sizeof(byte);
            public const int GapFactor = Ttr + sizeof(uint);
            public const int HighestAddress = GapFactor + sizeof(byte);
            public const int RetryLimit = HighestAddress + sizeof(byte);
            public const int RetryCtrToken = RetryLimit + sizeof(byte);
            public const int TbusControlInRing = RetryCtrToken + sizeof(byte);
            public const int TbusControlOutRing = TbusControlInRing + sizeof(ushort);
            public const int TreportSend = TbusControlOutRing + sizeof(ushort);
        }
    }
}
