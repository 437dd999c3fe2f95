/*
 * Parses one protocol floor of an endpoint-map tower and records how many bytes it took, so
 * EpmEntry can step to the next floor. The constructor reads a little-endian left-hand-side length
 * and a protocol byte. It then branches on the protocol to fill the UUID and versions, the UDP
 * port, or the IPv4 address. Known protocols advance by fixed field sizes. Any other protocol is
 * skipped using the declared left- and right-hand-side lengths.
 */
using System.Linq;
using PacketDotNet;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class EpmFloor : EpmBlock
    {
        public EpmFloor(byte[] buffer, int offset, int length) : base(offset,
            length, buffer)
        {
            ParseBlocks();
        }

        public int FloorLength { get; private set; }
        public ushort LhsLength { get; private set; }
        public EpmFloorProtocol Protocol { get; private set; }
        public RpcObjectUuid Uuid { get; private set; }
        public ushort Version { get; private set; }
        public ushort RhsLength { get; private set; }
        public ushort VersionMinor { get; private set; }
        public ushort UdpPort { get; private set; }
        public System.Net.IPAddress IpAddress { get; private set; }

        /// <summary>
        /// Offset is counted from Header.Offset and ends as the floor's total size, including the
        /// 2-byte LhsLength field.
        /// </summary>
        private void ParseBlocks()
        {
            var offset = 0;
            LhsLength = ByteArrayExtensions.ReadUShort(Header.Bytes,
                Header.Offset + offset,
                Endianness.LittleEndian);

            offset += 2;
            Protocol = (EpmFloorProtocol)ByteArrayExtensions.ReadBytes(Header.Bytes,
                Header.Offset + offset,
                1).First();

            //the next ++ puts the offset to the end of the protocol and at the beginning of the
            //version-specific flows.
            offset++;

            switch (Protocol)
            {
                // A UUID floor takes 2 + 1 + 16 + 2 + 2 + 2 = 25 bytes, with Version read before
                // RhsLength and VersionMinor after it.
                case EpmFloorProtocol.Uuid:
                    Uuid = new RpcObjectUuid(ByteArrayExtensions.ReadBytes(Header.Bytes,
                        Header.Offset + offset,
                        16),
                        Endianness.LittleEndian);
                    offset += 16;
                    Version = ByteArrayExtensions.ReadUShort(Header.Bytes,
                        Header.Offset + offset,
                        Endianness.LittleEndian);
                    offset += 2;
                    RhsLength = ByteArrayExtensions.ReadUShort(Header.Bytes,
                        Header.Offset + offset,
                        Endianness.LittleEndian);
                    offset += 2;
                    VersionMinor = ByteArrayExtensions.ReadUShort(Header.Bytes,
                        Header.Offset + offset,
                        Endianness.LittleEndian);
                    offset += 2;
                    break;
                // An RPC floor takes 2 + 1 + 2 + 2 = 7 bytes.
                case EpmFloorProtocol.Rpc:
                    RhsLength = ByteArrayExtensions.ReadUShort(Header.Bytes,
                        Header.Offset + offset,
                        Endianness.LittleEndian);
                    offset += 2;
                    VersionMinor = ByteArrayExtensions.ReadUShort(Header.Bytes,
                        Header.Offset + offset,
                        Endianness.LittleEndian);
                    offset += 2;
                    break;
                // A UDP floor takes 2 + 1 + 2 + 2 = 7 bytes. Unlike the other floor fields, the
                // port is read big-endian, so bytes 88 94 give 0x8894.
                case EpmFloorProtocol.Udp:
                    RhsLength = ByteArrayExtensions.ReadUShort(Header.Bytes,
                        Header.Offset + offset,
                        Endianness.LittleEndian);
                    offset += 2;
                    UdpPort = ByteArrayExtensions.ReadUShort(Header.Bytes,
                        Header.Offset + offset,
                        Endianness.BigEndian);
                    offset += 2;
                    break;
                // An IP floor takes 2 + 1 + 2 + 4 = 9 bytes, and the address is read little-endian
                // through ReadIpV4Address.
                case EpmFloorProtocol.Ip:
                    RhsLength = ByteArrayExtensions.ReadUShort(Header.Bytes,
                        Header.Offset + offset,
                        Endianness.LittleEndian);
                    offset += 2;
                    IpAddress = ByteArrayExtensions.ReadIpV4Address(Header.Bytes,
                        Header.Offset + offset,
                        Endianness.LittleEndian);
                    offset += 4;
                    break;
                default:
                    // Resets offset to the end of the left-hand side, which LhsLength counts from
                    // the protocol byte on. With LhsLength 1 and RhsLength 2, the floor is 2 + 1 +
                    // 2 + 2 = 7 bytes.
                    offset = 2 + LhsLength;
                    RhsLength = ByteArrayExtensions.ReadUShort(Header.Bytes,
                        Header.Offset + offset,
                        Endianness.LittleEndian);
                    offset += 2 + RhsLength;
                    break;
            }

            // EpmEntry adds FloorLength to its own offset to reach the next floor.
            FloorLength = offset;
        }
    }
}
