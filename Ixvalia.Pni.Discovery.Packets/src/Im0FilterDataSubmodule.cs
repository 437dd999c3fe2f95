/*
 * Reads the same big-endian API list layout as Im0FilterDataDevice: a 16-bit API count, then
 * consecutive Im0FilterDataApi entries. Each entry is parsed from the shared byte array at the
 * running cursor and given the remaining length.
 */
using System.Collections.Generic;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class Im0FilterDataSubmodule : PnioCmBlock
    {
        public Im0FilterDataSubmodule(int offset, int length, byte[] payload) : base(offset, length, payload)
        {
            ParseBlocks();
        }

        public IodBlockHeader IodBlockHeader { get; private set; }

        public ushort NumberOfApis { get; private set; }

        public List<Im0FilterDataApi> Apis { get; private set; }


        private void ParseBlocks()
        {
            Apis = new List<Im0FilterDataApi>();

            var currentOffset = 0;
            // With fewer than 2 bytes there is no count, so Apis stays an empty list rather than
            // null.
            if (Header.Length < sizeof(ushort))
                return;

            NumberOfApis = Header.Bytes.ReadUShort(offset: Header.Offset + currentOffset, endian: Endianness.BigEndian);
            currentOffset += sizeof(ushort);

            // A count larger than the data allows is cut short by the 6-byte check below, not
            // trusted as-is.
            for (var i = 0; i < NumberOfApis; i++)
            {
                // 4 -> API UINT32, 2 -> NumberOfSlots UINT16
                if (Header.Length - currentOffset < sizeof(uint) + sizeof(ushort))
                    break;

                var api = new Im0FilterDataApi(offset: Header.Offset + currentOffset,
                    length: Header.Length - currentOffset,
                    payload: Header.Bytes);
                Apis.Add(api);

                // Moves past the API header and its complete modules as measured by the entry
                // itself.
                currentOffset += api.NumberOfBytes;
            }
        }
    }
}
