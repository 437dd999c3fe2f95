/*
 * Reads one endpoint-map entry from a buffer shared with the enclosing response. The fixed 28-byte
 * front holds the object UUID, the tower referent id, the annotation offset and the annotation
 * length. Getters read these on demand from EpmEntryFields positions, and the object UUID is
 * cached after its first read. The constructor parses the variable part at once: the annotation
 * string, padding to a 4-byte boundary, two 4-byte length words, a floor count, then each floor
 * through EpmFloor. Finally it takes TargetPort from the first UDP floor. Parsing throws
 * InvalidOperationException when the annotation or a floor would start past the end of the buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class EpmEntry : EpmBlock
    {
        Endianness _Endianness;
        private RpcObjectUuid _Object;
        /// <summary>
        /// The endianness is stored before ParseBlocks runs, because the header getters it calls,
        /// such as AnnotationLength, read with _Endianness.
        /// </summary>
        public EpmEntry(byte[] buffer, int offset, int length, Endianness endianness) : base(offset,
            length, buffer)
        {
            _Endianness = endianness;
            ParseBlocks(endianness);
        }

        public RpcObjectUuid Object
        {
            get
            {
                if (_Object == null)
                {
                    byte[] blob = new byte[EpmEntryFields.ObjectLength];
                    ByteArrayExtensions.BlockCopy(Header.Bytes,
                        Header.Offset + EpmEntryFields.ObjectPostion, blob, 0,
                        EpmEntryFields.ObjectLength);
                    _Object = new RpcObjectUuid(blob,_Endianness);
                }
                return _Object;
            }
        }

        public uint ReferentIdTowerPointer
        {
            get
            {
                return ByteArrayExtensions.ReadUInt(Header.Bytes,
                    Header.Offset + EpmEntryFields.ReferentIdTowerPointerPosition,
                    _Endianness);
            }
        }


        public uint AnnotationOffset
        {
            get
            {
                return ByteArrayExtensions.ReadUInt(Header.Bytes,
                    Header.Offset + EpmEntryFields.AnnotationOffsetPosition,
                    _Endianness);
            }
        }

        public uint AnnotationLength
        {
            get
            {
                return ByteArrayExtensions.ReadUInt(Header.Bytes,
                    Header.Offset + EpmEntryFields.AnnotationLengthPosition,
                    _Endianness);
            }
        }

        public string Annotation { get; private set; }
        public uint Length1 { get; private set; }
        public uint Length2 { get; private set; }
        public ushort NumberOfFloors { get; private set; }
        public ushort TargetPort { get; private set; }

        public List<EpmFloor> Floors { get; private set; }

        private void ParseBlocks(Endianness endianness)
        {
            Floors = new List<EpmFloor>();

            // The variable part starts right after the 28-byte fixed front, and offset is counted
            // from Header.Offset.
            int offset = EpmEntryFields.HeaderLength;

            //Annotation offset is virtually useless because annotation is always directly after the tower pointer.  
            if (AnnotationLength > (long)Header.Bytes.Length - Header.Offset - offset)
            {
                throw new InvalidOperationException("annotation length " + AnnotationLength + " exceeds the packet length");
            }
            // The check above compares the annotation length with the bytes left in the whole
            // buffer, not with the entry length. The annotation is then decoded as UTF-8 from
            // exactly that many bytes.
            Annotation = Encoding.UTF8.GetString(Header.Bytes.ReadBytes(Header.Offset + offset,
                (int)AnnotationLength));
            // Skips the annotation plus padding to the next multiple of 4: a 5-byte annotation
            // moves offset by 5 + 3 = 8, and an 8-byte one moves it by 8.
            offset += (int)AnnotationLength + GetPadding((int)AnnotationLength);
            Length1 = ByteArrayExtensions.ReadUInt(Header.Bytes,
                Header.Offset + offset,
                endianness);

            offset += 4;

            Length2 = ByteArrayExtensions.ReadUInt(Header.Bytes,
                Header.Offset + offset,
                endianness);

            offset += 4;

            // The floor count is always read little-endian, whatever endianness the entry was
            // given.
            NumberOfFloors = ByteArrayExtensions.ReadUShort(Header.Bytes,
                Header.Offset + offset,
                Endianness.LittleEndian);

            offset += 2;
            for (var x = 0; x < NumberOfFloors; x++)
            {
                // Throws when the next floor would begin at or past the end of the buffer.
                if ((long)Header.Offset + offset >= Header.Bytes.Length)
                {
                    throw new InvalidOperationException("number of floors " + NumberOfFloors + " exceeds the packet length");
                }
                EpmFloor floor = new EpmFloor(Header.Bytes,
                    Header.Offset + offset,
                    Header.Length);
                Floors.Add(floor);
                // Each floor reports its own byte length, which moves offset to the start of the
                // next floor.
                offset += floor.FloorLength;
            }

            // The port comes from the first UDP floor; with no UDP floor, TargetPort is 0.
            TargetPort = Floors
                .FirstOrDefault(x => x.Protocol == EpmFloorProtocol.Udp)?.UdpPort ?? 0;
        }

        private int GetPadding(int offset)
        {
            // Returns the bytes needed to reach the next multiple of 4: 0 gives 0, 5 gives 3 and 6
            // gives 2. The outer % 4 turns a result of 4 into 0 for values that are already
            // aligned.
            return (4 - offset % 4) % 4;
        }
    }
}
