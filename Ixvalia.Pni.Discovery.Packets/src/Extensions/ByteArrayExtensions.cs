using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using PacketDotNet.Utils.Converters;

namespace Ixvalia.Pni.Discovery.Packets.Extensions
{
    /// <summary>
    /// Reads and writes packet fields in a byte array at a given offset and byte order. The Write
    /// forms taking "ref offset" advance the offset past what they wrote; the others return the new
    /// offset. Addresses are written in wire order.
    /// </summary>
    public static class ByteArrayExtensions
    {
        private static EndianBitConverter Converter(Endianness endian) =>
            endian == Endianness.LittleEndian ? EndianBitConverter.Little : EndianBitConverter.Big;

        public static byte ReadByte(this byte[] bytes, int offset) => bytes[offset];

        public static byte[] ReadBytes(this byte[] bytes, int offset, int length)
        {
            var result = new byte[length];
            Buffer.BlockCopy(bytes, offset, result, 0, length);
            return result;
        }

        public static ushort ReadUShort(this byte[] bytes, int offset, Endianness endian = Endianness.BigEndian) =>
            Converter(endian).ToUInt16(bytes, offset);

        public static uint ReadUInt(this byte[] bytes, int offset, Endianness endian) =>
            Converter(endian).ToUInt32(bytes, offset);

        public static UInt24 ReadUInt24(this byte[] bytes, int offset, Endianness endian) =>
            endian == Endianness.LittleEndian
                ? (UInt24) (bytes[offset] | bytes[offset + 1] << 8 | bytes[offset + 2] << 16)
                : (UInt24) (bytes[offset] << 16 | bytes[offset + 1] << 8 | bytes[offset + 2]);

        /// <summary>
        /// Reads the four address bytes as a 32-bit value in the given order and takes that value as
        /// the address (as PacketDotNet's IPv4 header does): LittleEndian keeps the wire order,
        /// so 0A 4D 00 02 gives 10.77.0.2, and BigEndian reverses it.
        /// </summary>
        public static IPAddress ReadIpV4Address(this byte[] bytes, int offset, Endianness endian) =>
            new IPAddress(Converter(endian).ToUInt32(bytes, offset));

        /// <summary>
        /// Reads a six-byte MAC address; like ReadIpV4Address, LittleEndian keeps the wire order.
        /// </summary>
        public static PhysicalAddress ReadMacAddress(this byte[] bytes, int offset, Endianness endian)
        {
            var address = bytes.ReadBytes(offset, 6);
            if (endian == Endianness.BigEndian) Array.Reverse(address);
            return new PhysicalAddress(address);
        }

        public static int Write(this byte[] bytes, int offset, byte value)
        {
            bytes[offset] = value;
            return offset + 1;
        }

        public static int Write(this byte[] bytes, int offset, ushort value, Endianness endian)
        {
            Converter(endian).CopyBytes(value, bytes, offset);
            return offset + sizeof(ushort);
        }

        public static int Write(this byte[] bytes, int offset, uint value, Endianness endian)
        {
            Converter(endian).CopyBytes(value, bytes, offset);
            return offset + sizeof(uint);
        }

        public static int Write(this byte[] bytes, int offset, UInt24 value, Endianness endian)
        {
            var v = (int) value;
            bytes[offset + (endian == Endianness.LittleEndian ? 0 : 2)] = (byte) v;
            bytes[offset + 1] = (byte) (v >> 8);
            bytes[offset + (endian == Endianness.LittleEndian ? 2 : 0)] = (byte) (v >> 16);
            return offset + 3;
        }

        public static void Write(this byte[] bytes, ref int offset, ushort value, Endianness endian) =>
            offset = bytes.Write(offset, value, endian);

        public static void Write(this byte[] bytes, ref int offset, uint value, Endianness endian) =>
            offset = bytes.Write(offset, value, endian);

        public static void Write(this byte[] bytes, ref int offset, UInt24 value, Endianness endian) =>
            offset = bytes.Write(offset, value, endian);

        /// <summary>Writes the address bytes in network order.</summary>
        public static void Write(this byte[] bytes, ref int offset, IPAddress value) =>
            bytes.Write(ref offset, value.GetAddressBytes());

        public static void Write(this byte[] bytes, ref int offset, PhysicalAddress value) =>
            bytes.Write(ref offset, value.GetAddressBytes());

        public static void Write(this byte[] bytes, ref int offset, string value, Encoding encoding) =>
            bytes.Write(ref offset, encoding.GetBytes(value));

        private static void Write(this byte[] bytes, ref int offset, byte[] value)
        {
            Buffer.BlockCopy(value, 0, bytes, offset, value.Length);
            offset += value.Length;
        }

        public static void BlockCopy(this byte[] srcArray, int srcOffset, byte[] dstArray, int dstOffset, int count) =>
            Buffer.BlockCopy(srcArray, srcOffset, dstArray, dstOffset, count);
    }
}
