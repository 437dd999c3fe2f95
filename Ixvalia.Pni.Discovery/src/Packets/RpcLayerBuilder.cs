/*
 * Lays out each request's PNIO blocks big-endian. BuildPnioFrame puts the NDR header in front of
 * them, and BuildFrame adds the 80-byte RPC header and the UDP, IPv4 and Ethernet layers aimed at
 * the device's MAC and IP. The endpoint-mapper lookup skips the NDR step and goes straight to
 * BuildFrame. A single static sequence counter is shared by the RPC headers and the IOD read/write
 * headers.
 */
using System;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Packets.Extensions;
using Ixvalia.Pni.Discovery.Statics;
using PacketDotNet;
using PacketDotNet.Utils;
using PacketDotNet.Utils.Converters;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Builds the connectionless DCE/RPC requests of the I&amp;M operations as Ethernet/IPv4/UDP
    /// frames sent straight to the device (UDP source port 34964, where the replies are taken from).
    /// The RPC header and the NDR header follow the byte order given; the PNIO blocks are big-endian.
    /// </summary>
    internal static class RpcLayerBuilder
    {
        /// <summary>
        /// 0x8894 is 34964. It is only ever used as the UDP source port; the destination port is
        /// the caller's port argument.
        /// </summary>
        internal const ushort RpcPort = 0x8894;
        /// <summary>
        /// Fixed length of the connectionless RPC header; the body is copied in starting at this
        /// offset.
        /// </summary>
        private const int RpcHeaderLength = 80;
        /// <summary>
        /// The block header's length field gets 60, because its type and length fields (4 bytes)
        /// are not counted.
        /// </summary>
        private const int IodHeaderLength = 64;
        /// <summary>
        /// A read asks for 4096 - 64 = 4032 record bytes, so a reply's IOD header plus data stays
        /// within this maximum.
        /// </summary>
        private const uint ArgsMaximum = 4096;
        /// <summary>
        /// Connect and Release both carry this key, so the Release names the same AR session that
        /// the Connect opened.
        /// </summary>
        private const ushort SessionKey = 1;
        /// <summary>
        /// A read or write draws a number here in IodHeader and then another in BuildFrame, so its
        /// IOD and RPC sequence numbers are different numbers.
        /// </summary>
        private static readonly NumberGenerator _SequenceGenerator = new NumberGenerator();

        public static IPacketBuilder BuildEpmLookupRequestPacketBuilder(IScanInterface scanInterface, IDcpDevice device,
            ushort port, byte[] handle, Endianness endianness)
        {
            // Operation 2 of the endpoint-mapper interface is its lookup. This request uses the
            // default object and activity UUIDs and the EPM flags rather than the PNIO ones.
            var body = new EpmReqPacket(handle, endianness).Bytes;
            return BuildFrame(scanInterface, device, port, RpcConstants.RpcDefaultFlags1, RpcConstants.DefaultObjectUuid,
                RpcConstants.EpmV4Uuid, RpcConstants.RpcEpmInterfaceVersion, RpcConstants.DefaultActivityUuid,
                (RpcOperation)2, body, endianness);
        }

        public static IPacketBuilder BuildCompleteConnectRequestPacket(IScanInterface scanInterface, IDcpDevice device,
            ushort port, string objectUuid, string interfaceUuid, Endianness endianness)
        {
            // ARBlockReq of a supervisor device-access AR: no IO or alarm CRs are needed to write records.
            var name = System.Text.Encoding.ASCII.GetBytes(Environment.MachineName.ToLowerInvariant());
            // 58 fixed bytes: header 6, AR type 2, AR UUID 16, session key 2, MAC 6, initiator
            // object UUID 16, properties 4, timeout 2, RT port 2, name length 2. For example, a
            // 3-byte name gives a 61-byte block whose length field is 57.
            var block = new byte[58 + name.Length];
            var offset = new IodBlockHeader((ushort)CmBlockType.ArBlockReq, (ushort)(54 + name.Length), 1, 0).Write(block, 0, Endianness.BigEndian);
            offset = block.Write(offset, (ushort)ArTypeEnum.IosAr, Endianness.BigEndian);
            offset = Uuid(RpcConstants.DefaultArUuid).Write(block, offset, Endianness.BigEndian);
            offset = block.Write(offset, SessionKey, Endianness.BigEndian);
            // This overload advances offset itself through ref, unlike the other writes, which
            // return the new offset.
            block.Write(ref offset, scanInterface.PhysicalAddress);
            offset = Uuid(RpcConstants.CmInitiatorUuid).Write(block, offset, Endianness.BigEndian);
            // State Active and DeviceAccess.
            offset = block.Write(offset, 0x00000101u, Endianness.BigEndian);
            // The activity timeout factor counts in 100 ms units, so 600 stands for 60 s.
            offset = block.Write(offset, 600, Endianness.BigEndian);
            // The PROFINET EtherType value goes into the initiator RT port field.
            offset = block.Write(offset, (ushort)EthernetType.Profinet, Endianness.BigEndian);
            offset = block.Write(offset, (ushort)name.Length, Endianness.BigEndian);
            name.BlockCopy(0, block, offset, name.Length);
            return BuildPnioFrame(scanInterface, device, port, objectUuid, interfaceUuid, RpcOperation.Connect, block, endianness);
        }

        public static IPacketBuilder BuildCompleteImReadImplicitRequestPacket(IScanInterface scanInterface, IDcpDevice device,
            ushort port, string objectUuid, string interfaceUuid, ushort index, Endianness endianness, ushort slotNumber,
            ushort subSlotNumber)
        {
            // An implicit read needs no AR, so no Connect has to come before it; the record length
            // asked for is the 4032 bytes explained at ArgsMaximum.
            var block = IodHeader(CmBlockType.IodReadReqHeader, RpcConstants.DefaultObjectUuid, slotNumber, subSlotNumber, index,
                ArgsMaximum - IodHeaderLength);
            return BuildPnioFrame(scanInterface, device, port, objectUuid, interfaceUuid, RpcOperation.ReadImplicit, block, endianness);
        }

        public static IPacketBuilder BuildCompleteIM1WriteRequestPacket(IScanInterface scanInterface, IDcpDevice device,
            ushort port, string plantDesignation, string locationIdentifier, string objectUuid, string interfaceUuid,
            Endianness endianness, ushort slotNumber, ushort subSlotNumber)
        {
            // 0xAFF1 is the I&M1 record index; 0xAFF2 and 0xAFF3 below are I&M2 and I&M3.
            return BuildWriteFrame(scanInterface, device, port, objectUuid, interfaceUuid, 0xAFF1,
                new IM1WriteReqPacket(plantDesignation, locationIdentifier), IM1WriteReqFields.HeaderLength, endianness,
                slotNumber, subSlotNumber);
        }

        public static IPacketBuilder BuildCompleteIM2WriteRequestPacket(IScanInterface scanInterface, IDcpDevice device,
            ushort port, string installationDate, string objectUuid, string interfaceUuid, Endianness endianness,
            ushort slotNumber, ushort subSlotNumber)
        {
            return BuildWriteFrame(scanInterface, device, port, objectUuid, interfaceUuid, 0xAFF2,
                new IM2WriteReqPacket(installationDate), IM2WriteReqFields.HeaderLength, endianness, slotNumber, subSlotNumber);
        }

        public static IPacketBuilder BuildCompleteIM3WriteRequestPacket(IScanInterface scanInterface, IDcpDevice device,
            ushort port, string additionalInfo, string objectUuid, string interfaceUuid, Endianness endianness,
            ushort slotNumber, ushort subSlotNumber)
        {
            var record = new byte[IM3WriteReqFields.HeaderLength];
            // The I&M3 record is built here: a block header counting everything after its first 4
            // bytes, then the additional info padded to its fixed field length.
            var offset = new IodBlockHeader((ushort)CmBlockType.Im3, IM3WriteReqFields.HeaderLength - 4, 1, 0).Write(record, 0, Endianness.BigEndian);
            IMDataUtils.GetBytesWithPadding(additionalInfo, IM3WriteReqFields.AdditionalInfoLength)
                .BlockCopy(0, record, offset, IM3WriteReqFields.AdditionalInfoLength);
            return BuildWriteFrame(scanInterface, device, port, objectUuid, interfaceUuid, 0xAFF3,
                new PnioCmBlock(0, record.Length, record), record.Length, endianness, slotNumber, subSlotNumber);
        }

        public static IPacketBuilder BuildCompleteReleaseRequestPacket(IScanInterface scanInterface, IDcpDevice device,
            ushort port, string objectUuid, string interfaceUuid, Endianness endianness)
        {
            var block = new byte[32];
            // 32 bytes: header 6, padding 2, AR UUID 16, session key 2, padding 2, control command
            // 2, block properties 2. The length field counts 28, and the block properties stay
            // zero.
            var offset = new IodBlockHeader((ushort)CmBlockType.IodReleaseReq, 28, 1, 0).Write(block, 0, Endianness.BigEndian);
            // The + 2 skips the padding between the header and the AR UUID; the same is done
            // before the control command.
            offset = Uuid(RpcConstants.DefaultArUuid).Write(block, offset + 2, Endianness.BigEndian);
            offset = block.Write(offset, SessionKey, Endianness.BigEndian);
            // ControlCommand Release.
            block.Write(offset + 2, 0x0004, Endianness.BigEndian);
            return BuildPnioFrame(scanInterface, device, port, objectUuid, interfaceUuid, RpcOperation.Release, block, endianness);
        }

        /// <summary>
        /// Writes name the AR by DefaultArUuid, the same UUID that Connect and Release carry, so a
        /// write belongs to the AR opened by an earlier Connect.
        /// </summary>
        private static IPacketBuilder BuildWriteFrame(IScanInterface scanInterface, IDcpDevice device, ushort port,
            string objectUuid, string interfaceUuid, ushort index, PnioCmBlock record, int recordLength,
            Endianness endianness, ushort slotNumber, ushort subSlotNumber)
        {
            var header = IodHeader(CmBlockType.IodWriteReqHeader, RpcConstants.DefaultArUuid, slotNumber, subSlotNumber, index,
                (uint)recordLength);
            // recordLength sizes both this buffer and the header's record data length, so it must
            // match the bytes the record writes.
            var blocks = new byte[header.Length + recordLength];
            header.CopyTo(blocks, 0);
            var offset = header.Length;
            record.WriteToByteArray(blocks, ref offset);
            return BuildPnioFrame(scanInterface, device, port, objectUuid, interfaceUuid, RpcOperation.Write, blocks, endianness);
        }

        /// <summary>
        /// IODReadReqHeader / IODWriteReqHeader: block header, sequence number, AR UUID, API 0, slot,
        /// subslot, index, record data length; the target AR UUID and the padding stay zero.
        /// </summary>
        private static byte[] IodHeader(CmBlockType blockType, string arUuid, ushort slotNumber, ushort subSlotNumber,
            ushort index, uint recordDataLength)
        {
            // Header 6, sequence 2, AR UUID 16, API 4, slot 2, subslot 2, padding 2, index 2,
            // length 4 come to 40 bytes; the last 24 bytes stay zero.
            var block = new byte[IodHeaderLength];
            var offset = new IodBlockHeader((ushort)blockType, IodHeaderLength - 4, 1, 0).Write(block, 0, Endianness.BigEndian);
            // The shared counter's value is cut to 16 bits for this field.
            offset = block.Write(offset, (ushort)_SequenceGenerator.NextId, Endianness.BigEndian);
            offset = Uuid(arUuid).Write(block, offset, Endianness.BigEndian);
            offset = block.Write(offset, 0u, Endianness.BigEndian);
            offset = block.Write(offset, slotNumber, Endianness.BigEndian);
            offset = block.Write(offset, subSlotNumber, Endianness.BigEndian);
            // The + 2 skips the padding before the index.
            offset = block.Write(offset + 2, index, Endianness.BigEndian);
            block.Write(offset, recordDataLength, Endianness.BigEndian);
            return block;
        }

        /// <summary>
        /// PNIO CM request body: the NDR header (ArgsMaximum, ArgsLength, MaximumCount, Offset,
        /// ActualCount) in front of the blocks.
        /// </summary>
        private static IPacketBuilder BuildPnioFrame(IScanInterface scanInterface, IDcpDevice device, ushort port,
            string objectUuid, string interfaceUuid, RpcOperation operation, byte[] blocks, Endianness endianness)
        {
            // The NDR header is five 32-bit fields (20 bytes) written in the caller's byte order,
            // while the blocks after it stay big-endian. ArgsLength and ActualCount both equal the
            // block length, and Offset is 0.
            var body = new byte[20 + blocks.Length];
            var offset = body.Write(0, ArgsMaximum, endianness);
            offset = body.Write(offset, (uint)blocks.Length, endianness);
            offset = body.Write(offset, ArgsMaximum, endianness);
            offset = body.Write(offset, 0u, endianness);
            offset = body.Write(offset, (uint)blocks.Length, endianness);
            blocks.CopyTo(body, offset);
            // An empty interface UUID falls back to the default PNIO interface.
            return BuildFrame(scanInterface, device, port, RpcConstants.RpcPnioFlags1, objectUuid,
                string.IsNullOrEmpty(interfaceUuid) ? RpcConstants.InterfaceUuid : interfaceUuid,
                RpcConstants.RpcImplInterfaceVersion, RpcConstants.PnioActivityUuid, operation, body, endianness);
        }

        /// <summary>
        /// Request PDU: the 80-byte header (version 4, type Request, data representation, object,
        /// interface and activity UUIDs, interface version, sequence number, operation, hints and
        /// fragment length) and the body, in an Ethernet/IPv4/UDP frame to the device.
        /// </summary>
        private static IPacketBuilder BuildFrame(IScanInterface scanInterface, IDcpDevice device, ushort port, byte flags1,
            string objectUuid, string interfaceUuid, uint interfaceVersion, string activityUuid, RpcOperation operation,
            byte[] body, Endianness endianness)
        {
            // Offsets 3, 5 to 7, 76 to 79 and the boot time at 56 stay zero, so this is a single
            // unfragmented, unauthenticated request.
            var pdu = new byte[RpcHeaderLength + body.Length];
            pdu[0] = 4;
            pdu[1] = (byte)RpcPacketType.Request;
            pdu[2] = flags1;
            // In the data representation, 0x10 marks little-endian integers and 0x00 big-endian;
            // the header's integers and UUIDs below follow the same order.
            pdu[4] = endianness == Endianness.LittleEndian ? (byte)0x10 : (byte)0x00;
            var offset = Uuid(string.IsNullOrEmpty(objectUuid) ? RpcConstants.DefaultObjectUuid : objectUuid).Write(pdu, 8, endianness);
            offset = Uuid(interfaceUuid).Write(pdu, offset, endianness);
            offset = Uuid(activityUuid).Write(pdu, offset, endianness);
            // The + 4 skips the server boot time, which is left at zero.
            offset = pdu.Write(offset + 4, interfaceVersion, endianness);
            // The RPC sequence number is drawn here, after any draw IodHeader has already made.
            offset = pdu.Write(offset, _SequenceGenerator.NextId, endianness);
            offset = pdu.Write(offset, (ushort)operation, endianness);
            // 0xFFFF in the interface and activity hints means that no hint is given.
            offset = pdu.Write(offset, 0xFFFF, endianness);
            offset = pdu.Write(offset, 0xFFFF, endianness);
            // The fragment length counts only the body, not the 80-byte header.
            pdu.Write(offset, (ushort)body.Length, endianness);
            body.CopyTo(pdu, RpcHeaderLength);

            var rpcPacket = new RpcPacketBuilder(new RpcPacket(new ByteArraySegment(pdu)), null);
            // The frame goes straight to the device's MAC and IP, so both must already be known
            // before any of these requests is built.
            return new EthernetPacketBuilder(scanInterface.PhysicalAddress, device.MacAddress, EthernetType.IPv4,
                new IPv4PacketBuilder(scanInterface.IpAddress, device.IpAddress, ProtocolType.Udp,
                    new UdpPacketBuilder(RpcPort, port, rpcPacket)));
        }

        private static RpcObjectUuid Uuid(string uuid)
        {
            // Guid.Parse throws on a malformed string. ToByteArray(true) gives the bytes in
            // big-endian field order, which matches the Endianness passed alongside.
            return new RpcObjectUuid(Guid.Parse(uuid).ToByteArray(true), Endianness.BigEndian);
        }
    }
}
