/*
 * Serializes a DCP request entirely in the constructor. The blocks are first written into a
 * scratch buffer so their combined length is known. The header is then written with that length as
 * DCPDataLength, and only the bytes actually used are copied after it. Xid stays readable so a
 * reply carrying the same Xid can be matched to this request.
 */
using System;
using System.Collections.Generic;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Packets.Extensions;
using PacketDotNet.Utils.Converters;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// PROFINET DCP PDU builder: FrameID, then the DCP header (ServiceID, ServiceType, Xid,
    /// ResponseDelay, DCPDataLength) and the blocks, all big-endian.
    /// </summary>
    public class PnDcpPacketBuilder : IPacketBuilder
    {
        /// <summary>
        /// Only the scratch buffer is sized by this bound; the finished PDU is cut to the bytes the
        /// blocks really wrote.
        /// </summary>
        private const int MaxDcpDataLength = 1486;
        private readonly byte[] _Bytes;

        public PnDcpPacketBuilder(PnioFrameId frameId, DcpServiceId serviceId, DcpServiceType serviceType, uint xid,
            ushort responseDelay, IEnumerable<PnDcpBlock> blocks)
        {
            Xid = xid;
            var data = new byte[MaxDcpDataLength];
            var dataLength = 0;
            // Each block writes at dataLength and moves it past its own bytes, so after the loop
            // dataLength is both the DCPDataLength field and the number of bytes copied below.
            foreach (var block in blocks)
                block.WriteToByteArray(data, ref dataLength);

            _Bytes = new byte[ProfinetFields.HeaderLength + PnDcpFields.HeaderLength + dataLength];
            var offset = 0;
            _Bytes.Write(ref offset, (ushort)frameId, Endianness.BigEndian);
            _Bytes[offset++] = (byte)serviceId;
            _Bytes[offset++] = (byte)serviceType;
            _Bytes.Write(ref offset, xid, Endianness.BigEndian);
            _Bytes.Write(ref offset, responseDelay, Endianness.BigEndian);
            _Bytes.Write(ref offset, (ushort)dataLength, Endianness.BigEndian);
            Array.Copy(data, 0, _Bytes, offset, dataLength);
        }

        public uint Xid { get; }

        /// <summary>
        /// There is no nested builder, because the blocks are already serialized into this PDU.
        /// </summary>
        public IPacketBuilder PayloadPacket => null;

        public byte[] BuildPacket()
        {
            return _Bytes;
        }
    }
}
