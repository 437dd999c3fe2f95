/*
 * Joins a fixed header and another builder's bytes into one array, once, in the constructor.
 */
using System;
using Ixvalia.Pni.Discovery.Interfaces;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// A fixed header followed by the payload's bytes (used for the LLC/SNAP header).
    /// </summary>
    public class RawPacketBuilder : IPacketBuilder
    {
        private readonly byte[] _Bytes;

        public RawPacketBuilder(byte[] header, IPacketBuilder payloadPacket)
        {
            PayloadPacket = payloadPacket;
            var payload = payloadPacket.BuildPacket();
            // Both parts are copied into a new array, so changing the header array afterwards does
            // not change what BuildPacket returns.
            _Bytes = new byte[header.Length + payload.Length];
            Array.Copy(header, _Bytes, header.Length);
            Array.Copy(payload, 0, _Bytes, header.Length, payload.Length);
        }

        public IPacketBuilder PayloadPacket { get; }

        public byte[] BuildPacket()
        {
            return _Bytes;
        }
    }
}
