/*
 * Parses a packet made of a fixed header followed by a run of option blocks. The constructor
 * parses the blocks straight away, so every property is set by the time a caller sees the object.
 * The header fields are decoded on demand, big-endian, straight from the byte array.
 * ReadPacketData chooses how far to parse from ServiceId and ServiceType. An identify request is
 * left unparsed, and a get request yields only option/suboption pairs in DcpGetBlocks. Any other
 * packet goes through ReadAllPacketData: it reads each length-prefixed block, records its pair in
 * Metadata and passes the payload to ResolveBlockType, which fills the matching typed property.
 */
using System.Collections.Generic;
using PacketDotNet;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// A block property stays null unless a block of that kind was read. When a packet carries the
    /// same option and suboption twice, the later block overwrites the earlier one.
    /// </summary>
    public class PnDcpPacket : Packet
    {
        /// <summary>
        /// Set once a block loop's offset reaches Header.BytesLength, which ends that loop. The
        /// early returns on bad lengths leave it false.
        /// </summary>
        private bool _AllBlocksRead;
        /// <summary>
        /// Starts as an empty list, so Metadata is non-null even when ReadAllPacketData never runs,
        /// as for identify and get requests.
        /// </summary>
        private List<(DcpOption DcpOption, byte DcpSuboption)> _Metadata = new List<(DcpOption DcpOption, byte DcpSuboption)>();


        public PnDcpPacket(PacketDotNet.Utils.ByteArraySegment bas)
        {
            // Only Length is cut to the fixed header size. The block loops below still index
            // Header.Bytes past that length, bounded by Header.BytesLength instead.
            Header = new PacketDotNet.Utils.ByteArraySegment(bas)
                     { Length = PnDcpFields.HeaderLength };

            // The blocks are read here, so that every block property is set before a caller reads it.
            ReadPacketData();
        }


        public DcpServiceId ServiceId
        {
            // Reads two bytes big-endian and keeps the high byte, so only the byte at
            // ServiceIdPosition counts. For example, bytes 0x05 0x00 give (0x0500 & 0xFF00) >> 8 =
            // 0x05.
            get =>
                (DcpServiceId)((EndianBitConverter.Big.ToUInt16(buffer: Header.Bytes,
                                    startIndex: Header.Offset + PnDcpFields.ServiceIdPosition)
                                  & 0xFF00) >> 8);
            private set
            {
                var dcpServiceId = (char)(int)value;

                EndianBitConverter.Big.CopyBytes(value: dcpServiceId, buffer: Header.Bytes,
                    index: Header.Offset + PnDcpFields.ServiceIdPosition);
            }
        }


        public DcpServiceType ServiceType
        {
            // Same decoding as ServiceId: only the byte at ServiceTypePosition is kept.
            get =>
                (DcpServiceType)((EndianBitConverter.Big.ToUInt16(buffer: Header.Bytes,
                                    startIndex: Header.Offset + PnDcpFields.ServiceTypePosition)
                                  & 0xFF00) >> 8);
            private set
            {
                var dcpServiceType = (char)(int)value;

                EndianBitConverter.Big.CopyBytes(value: dcpServiceType, buffer: Header.Bytes,
                    index: Header.Offset + PnDcpFields.ServiceTypePosition);
            }
        }


        public uint Xid
        {
            get => EndianBitConverter.Big.ToUInt32(buffer: Header.Bytes,
                startIndex: Header.Offset + PnDcpFields.XidPosition);
            private set
            {
                EndianBitConverter.Big.CopyBytes(value: value, buffer: Header.Bytes,
                    index: Header.Offset + PnDcpFields.XidPosition);
            }
        }


        public ushort ResponseDelay
        {
            get => EndianBitConverter.Big.ToUInt16(buffer: Header.Bytes,
                startIndex: Header.Offset + PnDcpFields.ResponseDelayPosition);
            private set
            {
                EndianBitConverter.Big.CopyBytes(value: value, buffer: Header.Bytes,
                    index: Header.Offset + PnDcpFields.ResponseDelayPosition);
            }
        }


        /// <summary>
        /// Counts the block bytes after the header. Both block loops stop once they have consumed
        /// this many bytes, even if the buffer holds more.
        /// </summary>
        public ushort DcpDataLength
        {
            get => EndianBitConverter.Big.ToUInt16(buffer: Header.Bytes,
                startIndex: Header.Offset + PnDcpFields.DcpDataLengthPosition);
            private set
            {
                EndianBitConverter.Big.CopyBytes(value: value, buffer: Header.Bytes,
                    index: Header.Offset + PnDcpFields.DcpDataLengthPosition);
            }
        }

        public PnDcpBlockAll DcpBlockAll { get; private set; }
        public PnDcpBlockMacAddress BlockMacAddress { get; private set; }
        public PnDcpBlockFullIpSuite BlockFullIpSuite { get; private set; }
        public PnDcpBlockIpParameter BlockIpParameter { get; private set; }
        public PnDcpBlockDeviceInstance BlockDeviceInstance { get; private set; }
        /// <summary>
        /// Filled from the alias-name suboption but parsed with the same block type as
        /// BlockDeviceOptions.
        /// </summary>
        public PnDcpBlockDeviceOptions BlockAliasNameOptions { get; private set; }

        public PnDcpBlockDeviceOptions BlockDeviceOptions { get; private set; }
        public PnDcpBlockDeviceRole BlockDeviceRole { get; private set; }
        public PnDcpBlockDeviceId BlockDeviceId { get; private set; }
        public PnDcpBlockNameOfStation BlockNameOfStation { get; private set; }

        public PnDcpBlockManufacturerSpecific BlockManufacturerSpecific { get; private set; }

        public PnDcpBlockQualifier BlockResetToFactory { get; private set; }

        public PnDcpBlockResetFactorySettings BlockFactoryReset { get; private set; }
        public PnDcpBlockResponse BlockResponse { get; private set; }
        public PnDcpBlockSignal BlockSignal { get; private set; }
        public PnDcpBlockEmpty BlockStop { get; private set; }
        public PnDcpBlockEmpty BlockStart { get; private set; }

        public PnDcpBlockDhcpClientId BlockDhcpOption { get; private set; }
        public PnDcpBlockUnknownValues DcpBlockManufacturerSpecificOption { get; private set; }

        public PnDcpBlockEmpty BlockDeviceInitiative { get; private set; }

        public PnDcpBlockProfibusParameters BlockProfibusParameters { get; private set; }
        /// <summary>
        /// Set only for a get request, with one entry per requested option/suboption pair. It stays
        /// null for every other packet.
        /// </summary>
        public List<PnDcpBlock> DcpGetBlocks { get; private set; }


        /// <summary>
        /// Holds one entry per block read by ReadAllPacketData, in wire order. Each pair is added
        /// before its block is resolved, so pairs that no Resolve method recognises still appear
        /// here.
        /// </summary>
        public List<(DcpOption DcpOption, byte DcpSuboption)> Metadata => _Metadata;

        private void ReadPacketData()
        {
            // An absolute index into Header.Bytes of the first block, just past the fixed header.
            var offset = PnDcpFields.HeaderLength + Header.Offset;

            // An identify request returns here with nothing parsed: DcpGetBlocks stays null and
            // Metadata stays empty.
            if (ServiceId == DcpServiceId.Identify && ServiceType == DcpServiceType.Request)
                return;


            if (ServiceId == DcpServiceId.Get && ServiceType == DcpServiceType.Request)
            {
                ReadGetBlocksOnly(offset);
                return;
            }

            ReadAllPacketData(offset);
        }

        private void ReadGetBlocksOnly(int offset)
        {
            DcpGetBlocks = new List<PnDcpBlock>();
            // Only the DcpDataLength bytes after the header hold blocks; any bytes past them are padding.
            var endOffset = System.Math.Min(offset + DcpDataLength, Header.BytesLength);
            // Each requested entry is two bytes, option then suboption, with no length field, so
            // the loop needs both bytes before endOffset. For example, offset 26 and DcpDataLength
            // 4 give endOffset 30: pairs are read at 26 and 28, and the loop stops at 30.
            while (!_AllBlocksRead && offset + 2 <= endOffset)
            {
                var option = (DcpOption)Header.Bytes[offset++];
                var subOption = Header.Bytes[offset++];

                // No length or payload is read for a get request, so each block is built with
                // length 0.
                DcpGetBlocks.Add(new PnDcpBlock(option, subOption, 0));

                // Pads to an even absolute index in Header.Bytes. Reading two bytes leaves the
                // parity unchanged, so this only moves an offset that started odd.
                if (offset % 2 != 0)
                    offset++;

                if (offset >= Header.BytesLength)
                    _AllBlocksRead = true;
            }
        }

        private void ReadAllPacketData(int offset)
        {
            // Replaces the initial list, so Metadata reflects only this parse.
            _Metadata = new List<(DcpOption DcpOption, byte DcpSuboption)>();

            var startOffset = offset;

            // Each pass reads one block: an option byte, a suboption byte, a two-byte big-endian
            // length and that many payload bytes, then pads to even. The loop ends when
            // DcpDataLength bytes have been consumed, when four or fewer bytes are left, on a
            // Reserved1 option, on a length running past the buffer, or at the buffer end. In each
            // case the blocks already resolved stay set.
            while (!_AllBlocksRead)
            {
                // DCP data length overflow check
                if (offset - startOffset >= DcpDataLength)
                    return;

                // At least 4 bytes must be present before casting DcpOption and the block length
                if (Header.BytesLength - offset <= 4)
                    return;

                var option = (DcpOption)Header.Bytes[offset++];
                var subOption = Header.Bytes[offset++];

                // To avoid parsing null options at the end of the packet (for
                // example when padding was added to the packet)
                if (option == DcpOption.Reserved1)
                    break;

                // The check above left at least three bytes after the option and suboption, so
                // both length bytes exist.
                var dcpBlockLength = GetDcpBlockLength(ref offset);

                // Block length overflow check
                if (Header.BytesLength - offset < dcpBlockLength)
                    return;

                // Copies the payload out and moves offset to the byte after it.
                var blockBytes = ReadByteArray(dcpBlockLength, ref offset);

                _Metadata.Add((option, subOption));
                ResolveBlockType(option, subOption, dcpBlockLength, blockBytes);

                // For example, a block at even offset o with length 3 ends at o+7, which is odd,
                // so the next block starts at o+8.
                if (offset % 2 != 0)
                    offset++;

                if (offset >= Header.BytesLength)
                    _AllBlocksRead = true;
            }
        }

        private void ResolveBlockType(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
        {
            // Any option without a case here falls to the default and is kept as raw values.
            switch (option)
            {
                case DcpOption.Ip:
                    ResolveIpSubtype(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpOption.DeviceProperties:
                    ResolveDevicePropertiesSubtype(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpOption.Dhcp:
                    ResolveDhcpSubtype(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpOption.Control:
                    ResolveControl(option, (DcpControlSubOption)subOption, dcpBlockLength, payload);
                    break;
                case DcpOption.DeviceInitiative:
                    ResolveDeviceInitiative(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpOption.ProfibusOption:
                    ResolveProfibusOption(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpOption.All:
                    // Built from option, suboption and length only; the payload is not passed on.
                    DcpBlockAll = new PnDcpBlockAll(option, (DcpSubOption)subOption, dcpBlockLength);
                    break;
                default:
                    ResolveManufacturerSpecificOption(option, subOption, dcpBlockLength, payload);
                    break;
            }
        }

        private void ResolveIpSubtype(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
        {
            // A suboption without a case sets no property, although Metadata already holds its
            // pair. The same holds in the other suboption switches below.
            switch ((DcpIpSubOption)subOption)
            {
                case DcpIpSubOption.Mac:
                    BlockMacAddress = new PnDcpBlockMacAddress(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpIpSubOption.Ip:
                    BlockIpParameter = new PnDcpBlockIpParameter(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpIpSubOption.FullIp:
                    BlockFullIpSuite = new PnDcpBlockFullIpSuite(option, subOption, dcpBlockLength, payload);
                    break;
            }
        }

        private void ResolveDevicePropertiesSubtype(DcpOption option, byte subOption, ushort dcpBlockLength,
            byte[] payload)
        {
            switch ((DcpDevicePropsSubOption)subOption)
            {
                case DcpDevicePropsSubOption.ManufacturerSpecific:
                    BlockManufacturerSpecific =
                        new PnDcpBlockManufacturerSpecific(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpDevicePropsSubOption.NameOfStation:
                    BlockNameOfStation =
                        new PnDcpBlockNameOfStation(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpDevicePropsSubOption.DeviceId:
                    BlockDeviceId = new PnDcpBlockDeviceId(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpDevicePropsSubOption.DeviceRole:
                    BlockDeviceRole = new PnDcpBlockDeviceRole(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpDevicePropsSubOption.DeviceOptions:
                    BlockDeviceOptions =
                        new PnDcpBlockDeviceOptions(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpDevicePropsSubOption.AliasNameOptions:
                    BlockAliasNameOptions =
                        new PnDcpBlockDeviceOptions(option, subOption, dcpBlockLength, payload);
                    break;
                case DcpDevicePropsSubOption.DeviceInstance:
                    BlockDeviceInstance =
                        new PnDcpBlockDeviceInstance(option, subOption, dcpBlockLength, payload);
                    break;
            }
        }

        private void ResolveControl(DcpOption option, DcpControlSubOption subOption, ushort dcpBlockLength,
            byte[] payload)
        {
            switch (subOption)
            {
                case DcpControlSubOption.Start:
                    BlockStart = new PnDcpBlockEmpty(option, (byte)subOption, dcpBlockLength, payload);
                    break;
                case DcpControlSubOption.Stop:
                    BlockStop = new PnDcpBlockEmpty(option, (byte)subOption, dcpBlockLength, payload);
                    break;
                case DcpControlSubOption.Signal:
                    BlockSignal = new PnDcpBlockSignal(option, (byte)subOption, dcpBlockLength, payload);
                    break;
                case DcpControlSubOption.Response:
                    BlockResponse = new PnDcpBlockResponse(option, (byte)subOption, dcpBlockLength, payload);
                    break;
                case DcpControlSubOption.ResetToProfinetDefault:
                    BlockFactoryReset =
                        new PnDcpBlockResetFactorySettings(option, (byte)subOption, dcpBlockLength,
                            payload.ReadUShort(0));
                    break;
                case DcpControlSubOption.ResetToFactory:
                    BlockResetToFactory = new PnDcpBlockQualifier(option, (byte)subOption, dcpBlockLength, payload);
                    break;
            }
        }

        private void ResolveProfibusOption(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
        {
            // Only ProfibusParameters is handled; any other suboption leaves no property set.
            switch ((ProfibusSubOption)subOption)
            {
                case ProfibusSubOption.ProfibusParameters:
                    BlockProfibusParameters = new PnDcpBlockProfibusParameters(option, subOption, dcpBlockLength,
                        payload);
                    break;
            }
        }

        private void ResolveDhcpSubtype(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
        {
            // Only the client identifier suboption is kept; any other leaves BlockDhcpOption
            // unchanged.
            switch ((DcpDhcpSubOption)subOption)
            {
                case DcpDhcpSubOption.ClientIdentifier:
                    BlockDhcpOption = new PnDcpBlockDhcpClientId(option, subOption, dcpBlockLength, payload);
                    break;
            }
        }

        private void ResolveManufacturerSpecificOption(DcpOption option, byte subOption, ushort dcpBlockLength,
            byte[] payload)
        {
            // All unlisted options share this one property, so when a packet has several, only the
            // last one read remains.
            DcpBlockManufacturerSpecificOption =
                new PnDcpBlockUnknownValues(option, subOption, dcpBlockLength, payload);
        }

        private void ResolveDeviceInitiative(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
        {
            // Every suboption under this option maps to the same empty block, unlike the options
            // that switch on suboption.
            BlockDeviceInitiative = new PnDcpBlockEmpty(option, subOption, dcpBlockLength, payload);
        }

        private ushort GetDcpBlockLength(ref int currentOffset)
        {
            // currentOffset is an absolute index into the backing array, not relative to
            // Header.Offset.
            var length = EndianBitConverter.Big.ToUInt16(buffer: Header.Bytes,
                startIndex: currentOffset);
            currentOffset += sizeof(byte) * 2;

            return length;
        }

        private byte[] ReadByteArray(int blockLength, ref int currentOffset)
        {
            // The caller has already checked that blockLength bytes remain before
            // Header.BytesLength.
            var block = Header.Bytes.ReadBytes(offset: currentOffset, length: blockLength);
            currentOffset += blockLength;

            return block;
        }
    }
}
