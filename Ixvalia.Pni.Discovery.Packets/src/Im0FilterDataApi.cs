using System.Collections.Generic;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class Im0FilterDataApi : PnioCmBlock
    {
        public Im0FilterDataApi(int offset, int length, byte[] payload) : base(offset, length, payload)
        {
            ParseBlocks();
        }

        public uint Api { get; private set; }

        public int NumberOfBytes { get; private set; }
        public ushort NumberOfSlots { get; private set; }

        public List<RealIdentificationModule> Modules { get; private set; }


        private void ParseBlocks()
        {
            Modules = new List<RealIdentificationModule>();

            var currentOffset = 0;
            if (Header.Length < sizeof(uint) + sizeof(ushort))
                return;

            Api = Header.Bytes.ReadUInt(offset: Header.Offset + currentOffset, endian: Endianness.BigEndian);
            currentOffset += sizeof(uint);

            NumberOfSlots = Header.Bytes.ReadUShort(offset: Header.Offset + currentOffset, endian: Endianness.BigEndian);
            currentOffset += sizeof(ushort);

            // Im0FilterData: API UINT
            // Im0FilterData: NumberOfSlots UINT16
            // -> RealIdentificationModule1: UINT16 Slot + UINT32 ModuleIdentNumber + UINT16 NumberOfSubmodules
            //     -> RealIdentificationSubmodule1.1: UINT16 SubSlot + UINT32 SubmoduleIdentNumber
            // ->- RealIdentificationModule2: UINT16 Slot + UINT32 ModuleIdentNumber + UINT16 NumberOfSubmodules
            //     -> RealIdentificationSubmodule2.1: UINT16 SubSlot + UINT32 SubmoduleIdentNumber
            //     -> RealIdentificationSubmodule2.2: UINT16 SubSlot + UINT32 SubmoduleIdentNumber
            // ->- RealIdentificationModuleN: UINT16 Slot + UINT32 ModuleIdentNumber + UINT16 NumberOfSubmodules
            //     -> RealIdentificationSubmoduleN.1: UINT16 SubSlot + UINT32 SubmoduleIdentNumber
            //     -> RealIdentificationSubmoduleN.N: UINT16 SubSlot + UINT32 SubmoduleIdentNumber

            for (var i = 0; i < NumberOfSlots; i++)
            {
                // 8 -> Slot UINT16 + ModuleIdentNumber UINT32 + NumberOfSubmodules UINT16
                // 6 -> SubSlot UINT16 + SubmoduleIdentNumber UINT32 per submodule
                if (Header.Length - currentOffset < 8)
                    break;

                var numberOfSubmodules = Header.Bytes.ReadUShort(offset: Header.Offset + currentOffset + 6,
                    endian: Endianness.BigEndian);
                var moduleLength = 8 + 6 * numberOfSubmodules;
                if (Header.Length - currentOffset < moduleLength)
                    break;

                var module = new RealIdentificationModule(offset: Header.Offset + currentOffset,
                    length: Header.Length - currentOffset,
                    payload: Header.Bytes);
                Modules.Add(module);
                currentOffset += moduleLength;
            }

            // 4 -> API UINT32
            // 2 -> NumberOfSlots UINT16
            NumberOfBytes = currentOffset;
        }
    }
}
