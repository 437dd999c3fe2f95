using System;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// DCE UUID as carried in RPC: the first three fields (4, 2 and 2 bytes) follow the data
    /// representation's byte order, the last eight bytes are kept as they are.
    /// </summary>
    public class RpcObjectUuid
    {
        private readonly uint _TimeLow;
        private readonly ushort _TimeMid;
        private readonly ushort _TimeHigh;
        private readonly byte[] _Node;

        public RpcObjectUuid(byte[] bytes, Endianness endianness)
        {
            _TimeLow = bytes.ReadUInt(0, endianness);
            _TimeMid = bytes.ReadUShort(4, endianness);
            _TimeHigh = bytes.ReadUShort(6, endianness);
            _Node = bytes.ReadBytes(8, 8);
        }

        /// <summary>
        /// Text form, for example "dea00001-6c97-11d1-8271-00a02442df7d".
        /// </summary>
        public string Uuid =>
            $"{_TimeLow:x8}-{_TimeMid:x4}-{_TimeHigh:x4}-{_Node[0]:x2}{_Node[1]:x2}-{Convert.ToHexString(_Node, 2, 6).ToLowerInvariant()}";

        /// <summary>
        /// Writes the 16 bytes in the given byte order and returns the offset just past them.
        /// </summary>
        public int Write(byte[] buffer, int offset, Endianness endianness)
        {
            offset = buffer.Write(offset, _TimeLow, endianness);
            offset = buffer.Write(offset, _TimeMid, endianness);
            offset = buffer.Write(offset, _TimeHigh, endianness);
            _Node.BlockCopy(0, buffer, offset, _Node.Length);
            return offset + _Node.Length;
        }
    }
}
