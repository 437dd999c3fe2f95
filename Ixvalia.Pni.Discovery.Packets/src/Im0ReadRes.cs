using System.Text;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class Im0ReadRes : PnioCmBlock
    {
        private string _OrderId;
        private string _ImSerialNumber;

        public Im0ReadRes(int offset, int length, byte[] payload) : base(offset, length, payload)
        {
        }


        public byte VendorIdHigh => Header.Bytes[Header.Offset];

        public byte VendorIdLow => Header.Bytes[Header.Offset + 1];

        public string OrderId
        {
            get
            {
                if (string.IsNullOrEmpty(_OrderId))
                {
                    var buffer = new byte[20];
                    Header.Bytes.BlockCopy(Header.Offset + 2,
                        dstArray: buffer,
                        dstOffset: 0,
                        count: buffer.Length);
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
                    var buffer = new byte[16];
                    Header.Bytes.BlockCopy(Header.Offset + 22,
                        dstArray: buffer,
                        dstOffset: 0,
                        count: buffer.Length);
                    _ImSerialNumber = Encoding.ASCII.GetString(buffer).Trim();
                }

                return _ImSerialNumber;
            }
        }

        public ushort ImHardwareRevision =>
            Header.Bytes.ReadUShort(offset: Header.Offset + 38,
                endian: Endianness.BigEndian);

        public byte ImRevisionPrefix =>
            Header.Bytes[Header.Offset + 40];

        public byte ImSwRevisionFunctionalEnhancement =>
            Header.Bytes[Header.Offset + 41];

        public byte ImSwRevisionBugFix =>
            Header.Bytes[Header.Offset + 42];

        public byte ImSwRevisionInternalChange =>
            Header.Bytes[Header.Offset + 43];

        public ushort ImRevisionCounter =>
            Header.Bytes.ReadUShort(offset: Header.Offset + 44,
                endian: Endianness.BigEndian);

        public ushort ImProfileId =>
            Header.Bytes.ReadUShort(offset: Header.Offset + 46,
                endian: Endianness.BigEndian);

        public ushort ImProfileSpecificType =>
            Header.Bytes.ReadUShort(offset: Header.Offset + 48,
                endian: Endianness.BigEndian);

        public byte ImVersionMajor =>
            Header.Bytes[Header.Offset + 50];

        public byte ImVersionMinor =>
            Header.Bytes[Header.Offset + 51];

        public ushort ImSupported =>
            Header.Bytes.ReadUShort(offset: Header.Offset + 52,
                endian: Endianness.BigEndian);
    }
}
