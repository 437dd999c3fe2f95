/*
 * Builds and reads an EPM lookup request over a fixed 76-byte header. Each field is a property
 * that reads or writes the header bytes at EpmReqFields positions, using the endianness given at
 * construction. One constructor wraps existing bytes for reading. The other allocates a zeroed
 * buffer and fills in a request for all entries, one per request, optionally continuing from a
 * previous context handle. The object and interface parts are built from the bytes on first read
 * and cached.
 */
using PacketDotNet;
using PacketDotNet.Utils.Converters;
using PacketDotNet.Utils;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class EpmReqPacket : Packet
    {
        Endianness _Endianness;
        private EpmObject _EpmObject;
        private EpmInterface _EpmInterface;

        /// <summary>
        /// Wraps existing bytes and cuts the header view to 76 bytes; nothing is parsed until a
        /// property is read.
        /// </summary>
        public EpmReqPacket(ByteArraySegment bas, Endianness endianness)
        {
            Header = new ByteArraySegment(bas) { Length = EpmReqFields.HeaderLength };
            // This must be set before any property access, since every getter and setter passes
            // _Endianness to the read or write helpers. The second constructor relies on this by
            // chaining here first.
            _Endianness = endianness;
        }

        /// <summary>
        /// Lookup request for all entries (inquiry type 0, nil object and interface, version option 1,
        /// one entry at most), continuing from the given context handle, or from the start when it is null.
        /// </summary>
        public EpmReqPacket(byte[] handle, Endianness endianness)
            : this(new ByteArraySegment(new byte[EpmReqFields.HeaderLength]), endianness)
        {
            // Referent ids 1 and 2 with all-zero UUIDs fill the object and interface slots, and
            // both UUIDs use the request's endianness.
            EpmObject = new EpmObject(1, new RpcObjectUuid(new byte[EpmReqFields.EpmObjectUuidLength], endianness));
            Interface = new EpmInterface(2, new RpcObjectUuid(new byte[EpmReqFields.InterfaceUuidLength], endianness), 0, 0);
            VersionOption = 1;
            // Null is replaced before the setter runs, because the setter copies HandleLength
            // bytes from whatever array it gets.
            Handle = handle ?? new byte[EpmReqFields.HandleLength];
            MaxEntries = 1;
        }

        /// <summary>
        /// The shown constructor does not set this, so a built request keeps the 0 of its new
        /// buffer.
        /// </summary>
        public uint InquiryType
        {
            get { return Header.Bytes.ReadUInt(Header.Offset + EpmReqFields.InquiryTypePosition, _Endianness); }
            private set
            {
                uint v = value;
                Header.Bytes.Write(Header.Offset + EpmReqFields.InquiryTypePosition, v, _Endianness);
            }
        }

        public EpmObject EpmObject
        {
            get
            {
                // Built once from the header and cached, so later reads return the same object.
                if (_EpmObject == null)
                {
                    uint _ReferentId = Header.Bytes.ReadUInt(Header.Offset + EpmReqFields.EpmObjectReferentIdPosition, _Endianness);
                    byte[] buffer = new byte[EpmReqFields.EpmObjectUuidLength];
                    ByteArrayExtensions.BlockCopy(Header.Bytes, Header.Offset + EpmReqFields.EpmObjectUuidPosition,
                        buffer,
                        0, EpmReqFields.EpmObjectUuidLength);
                    RpcObjectUuid uuid = new RpcObjectUuid(buffer, _Endianness);
                    _EpmObject = new EpmObject(_ReferentId, uuid);
                }

                return _EpmObject;
            }
            // Writes only the header bytes and leaves _EpmObject as it is, so the getter shows the
            // new value only if it has not been read before.
            private set
            {
                EpmObject v = value;
                Header.Bytes.Write(Header.Offset + EpmReqFields.EpmObjectReferentIdPosition, v.ReferentId, _Endianness);
                v.ObjectUuid.Write(Header.Bytes, Header.Offset + EpmReqFields.EpmObjectUuidPosition, _Endianness);
            }
        }

        public EpmInterface Interface
        {
            get
            {
                if (_EpmInterface == null)
                {
                    uint _ReferentId = Header.Bytes.ReadUInt(Header.Offset + EpmReqFields.InterfaceReferentIdPosition, _Endianness);
                    byte[] buffer = new byte[EpmReqFields.InterfaceUuidLength];
                    ByteArrayExtensions.BlockCopy(Header.Bytes, Header.Offset + EpmReqFields.InterfaceUuidPosition,
                        buffer,
                        0, EpmReqFields.InterfaceUuidLength);
                    // The versions are two 2-byte fields at 44 and 46, read with the same
                    // endianness as the other fields.
                    ushort versionMajor = Header.Bytes.ReadUShort(Header.Offset + EpmReqFields.InterfaceVersionMajorPosition, _Endianness);
                    ushort versionMinor = Header.Bytes.ReadUShort(Header.Offset + EpmReqFields.InterfaceVersionMinorPosition, _Endianness);
                    _EpmInterface = new EpmInterface(_ReferentId, new RpcObjectUuid(buffer, _Endianness), versionMajor, versionMinor);
                }

                return _EpmInterface;
            }
            // Like the object setter, this writes only the header bytes and leaves _EpmInterface
            // unchanged.
            private set
            {
                EpmInterface v = value;
                Header.Bytes.Write(Header.Offset + EpmReqFields.InterfaceReferentIdPosition, v.ReferentId, _Endianness);
                v.Interface.Write(Header.Bytes, Header.Offset + EpmReqFields.InterfaceUuidPosition, _Endianness);
                Header.Bytes.Write(Header.Offset + EpmReqFields.InterfaceVersionMajorPosition, v.VersionMajor, _Endianness);
                Header.Bytes.Write(Header.Offset + EpmReqFields.InterfaceVersionMinorPosition, v.VersionMinor, _Endianness);
            }
        }

        public uint VersionOption
        {
            get { return Header.Bytes.ReadUInt(Header.Offset + EpmReqFields.VersionOptionPosition, _Endianness); }
            private set
            {
                uint v = value;
                Header.Bytes.Write(Header.Offset + EpmReqFields.VersionOptionPosition, v, _Endianness);
            }
        }

        /// <summary>
        /// Returns a new 20-byte copy on every read, so changing the returned array leaves the
        /// header unchanged.
        /// </summary>
        public byte[] Handle
        {
            get
            {
                byte[] buffer = new byte[EpmReqFields.HandleLength];
                ByteArrayExtensions.BlockCopy(Header.Bytes, Header.Offset + EpmReqFields.HandlePosition,
                    buffer, 0, EpmReqFields.HandleLength);
                return buffer;
            }
            // Copies exactly HandleLength bytes from the start of value into the header.
            private set
            {
                byte[] v = value;
                ByteArrayExtensions.BlockCopy(v, 0, Header.Bytes, Header.Offset + EpmReqFields.HandlePosition,
                    EpmReqFields.HandleLength);
            }
        }

        /// <summary>
        /// The shown constructor sets this to 1, so each built request asks for one entry.
        /// </summary>
        public uint MaxEntries
        {
            get { return Header.Bytes.ReadUInt(Header.Offset + EpmReqFields.MaxEntriesPosition, _Endianness); }
            private set
            {
                uint v = value;
                Header.Bytes.Write(Header.Offset + EpmReqFields.MaxEntriesPosition, v, _Endianness);
            }
        }



        
    }
}
