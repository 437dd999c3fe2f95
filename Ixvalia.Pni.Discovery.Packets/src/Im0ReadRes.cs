/*
 * Exposes the fields of an I&M0 read response by reading fixed positions, taken from
 * Im0ReadResFields, relative to the block's start in the shared byte array. Numeric fields are
 * read fresh on every access, with 16-bit values in big-endian order. OrderId and ImSerialNumber
 * are decoded as ASCII on first use and cached. Callers must pass a block long enough for every
 * field, because the getters index the array directly.
 */
using System.Text;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class Im0ReadRes : PnioCmBlock
    {
        /// <summary>
        /// Lazy caches for the two text fields; null until the matching getter runs.
        /// </summary>
        private string _OrderId;
        private string _ImSerialNumber;

        public Im0ReadRes(int offset, int length, byte[] payload) : base(offset, length, payload)
        {
        }


        /// <summary>
        /// The vendor ID is split across two bytes, with the high byte at the very start of the
        /// block.
        /// </summary>
        public byte VendorIdHigh => Header.Bytes[Header.Offset];

        public byte VendorIdLow => Header.Bytes[Header.Offset + Im0ReadResFields.VendorIdLowPosition];

        public string OrderId
        {
            get
            {
                // The cache is checked with IsNullOrEmpty, so a field that decodes to an empty
                // string is read and decoded again on every access.
                if (string.IsNullOrEmpty(_OrderId))
                {
                    var buffer = new byte[Im0ReadResFields.OrderIdLength];
                    Header.Bytes.BlockCopy(Header.Offset + Im0ReadResFields.OrderIdPosition,
                        dstArray: buffer,
                        dstOffset: 0,
                        count: buffer.Length);
                    // Trim removes surrounding whitespace only; any NUL bytes in the field remain
                    // in the string.
                    _OrderId = Encoding.ASCII.GetString(buffer).Trim();
                }

                return _OrderId;
            }
        }

        public string ImSerialNumber
        {
            get
            {
                if (string.IsNullOrEmpty(_ImSerialNumber))
                {
                    var buffer = new byte[Im0ReadResFields.ImSerialNumberLength];
                    Header.Bytes.BlockCopy(Header.Offset + Im0ReadResFields.ImSerialNumberPosition,
                        dstArray: buffer,
                        dstOffset: 0,
                        count: buffer.Length);
                    _ImSerialNumber = Encoding.ASCII.GetString(buffer).Trim();
                }

                return _ImSerialNumber;
            }
        }

        /// <summary>
        /// Big-endian: bytes 0x01 0x02 at this position give 0x0102 = 258.
        /// </summary>
        public ushort ImHardwareRevision =>
            Header.Bytes.ReadUShort(offset: Header.Offset + Im0ReadResFields.ImHardwareRevisionPosition,
                endian: Endianness.BigEndian);

        public byte ImRevisionPrefix =>
            Header.Bytes[Header.Offset + Im0ReadResFields.ImRevisionPrefixPosition];

        /// <summary>
        /// The three software revision parts sit in consecutive single-byte positions after
        /// ImRevisionPrefix.
        /// </summary>
        public byte ImSwRevisionFunctionalEnhancement =>
            Header.Bytes[Header.Offset + Im0ReadResFields.ImSwRevisionFunctionalEnhancementPosition];

        public byte ImSwRevisionBugFix =>
            Header.Bytes[Header.Offset + Im0ReadResFields.ImSwRevisionBugFixPosition];

        public byte ImSwRevisionInternalChange =>
            Header.Bytes[Header.Offset + Im0ReadResFields.ImSwRevisionInternalChangePosition];

        public ushort ImRevisionCounter =>
            Header.Bytes.ReadUShort(offset: Header.Offset + Im0ReadResFields.ImRevisionCounterPosition,
                endian: Endianness.BigEndian);

        public ushort ImProfileId =>
            Header.Bytes.ReadUShort(offset: Header.Offset + Im0ReadResFields.ImProfileIdPosition,
                endian: Endianness.BigEndian);

        public ushort ImProfileSpecificType =>
            Header.Bytes.ReadUShort(offset: Header.Offset + Im0ReadResFields.ImProfileSpecificTypePosition,
                endian: Endianness.BigEndian);

        public byte ImVersionMajor =>
            Header.Bytes[Header.Offset + Im0ReadResFields.ImVersionMajorPosition];

        public byte ImVersionMinor =>
            Header.Bytes[Header.Offset + Im0ReadResFields.ImVersionMinorPosition];

        /// <summary>
        /// Returned as the raw 16-bit value; no individual bits are interpreted here.
        /// </summary>
        public ushort ImSupported =>
            Header.Bytes.ReadUShort(offset: Header.Offset + Im0ReadResFields.ImSupportedPosition,
                endian: Endianness.BigEndian);
    }
}
