/*
 * Reads one module entry of I&M0FilterData and builds a view over each of its submodule entries.
 * All of these views share the response's byte array at fixed offsets.
 */
using System.Collections.Generic;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Module entry of I&amp;M0FilterData: Slot UINT16 + ModuleIdentNumber UINT32 + NumberOfSubmodules
    /// UINT16, then per submodule SubSlot UINT16 + SubmoduleIdentNumber UINT32.
    /// </summary>
    public class RealIdentificationModule : PnioCmBlock
    {
        public RealIdentificationModule(int offset, int length, byte[] payload) : base(offset, length, payload)
        {
            // Slot is the first field, at offset 0.
            SlotNumber = Header.Bytes.ReadUShort(offset: Header.Offset, endian: Endianness.BigEndian);
            // The offset of 6 skips Slot (2 bytes) and ModuleIdentNumber (4 bytes).
            var numberOfSubmodules = Header.Bytes.ReadUShort(offset: Header.Offset + 6, endian: Endianness.BigEndian);
            Submodules = new List<RealIdentificationSubmodule>();
            for (var i = 0; i < numberOfSubmodules; i++)
            {
                // Submodule entries start after the 8 fixed bytes, 6 bytes apiece; for example,
                // entry 2 starts at offset 8 + 12 = 20.
                Submodules.Add(new RealIdentificationSubmodule(Header.Offset + 8 + 6 * i, 6, Header.Bytes));
            }
        }

        public ushort SlotNumber { get; }

        public List<RealIdentificationSubmodule> Submodules { get; }
    }

    public class RealIdentificationSubmodule : PnioCmBlock
    {
        public RealIdentificationSubmodule(int offset, int length, byte[] payload) : base(offset, length, payload)
        {
        }

        /// <summary>
        /// SubSlot is the first 2 bytes of the entry, read on each access.
        /// </summary>
        public ushort SubslotNumber => Header.Bytes.ReadUShort(offset: Header.Offset, endian: Endianness.BigEndian);
    }
}
