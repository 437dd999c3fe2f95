using System;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Responsibility for defining the data representation of value types. In .NET for byte work inside a structure
    /// see: https://docs.microsoft.com/en-us/dotnet/api/system.runtime.compilerservices.unsafevaluetype?view=netframework-4.7
    /// </summary>
    public class RpcDataRepresentation
    {
        /// <summary>
        /// The three flag bytes as sent on the wire; byte 0 holds the integer order in its high
        /// nibble and the character set in its low nibble.
        /// </summary>
        private byte _Byte0;
        private byte _Byte1;
        private byte _Byte2;

        public RpcDataRepresentation(UInt24 dataRepresentation)
        {
            // Example: 0x10_00_00 gives byte 0 = 0x10, byte 1 = 0x00, byte 2 = 0x00, so the
            // integer order nibble is 1 and the character set nibble is 0.
            _Byte0 = (byte) ((int) dataRepresentation >> 16);
            // The mask keeps only bits 8 to 15, the middle byte, which holds the floating point
            // representation.
            _Byte1 = (byte) (((int) dataRepresentation & 0b1111_1111_0000_0000) >> 8);
            _Byte2 = (byte) ((int) dataRepresentation & 0b1111_1111);
        }

        public RpcDataRepresentation(byte b0, byte b1, byte b2)
        {
            _Byte0 = b0;
            _Byte1 = b1;
            _Byte2 = b2;
        }


        /// <summary>
        /// Gets the character representation.
        /// </summary>
        /// <value>The character representation.</value>
        public RpcCharacterSet CharacterRepresentation => (RpcCharacterSet) (_Byte0 & 0b1111);


        /// <summary>
        /// Gets the integer representation.
        /// </summary>
        /// <value>The integer representation.</value>
        public RpcByteOrder IntegerRepresentation => (RpcByteOrder) ((_Byte0 & 0b1111_0000) >> 4);


        /// <summary>
        /// Gets the floating point representation.
        /// </summary>
        /// <value>The floating point representation.</value>
        public RpcFloatingPointRepresentation FloatingPointRepresentation => (RpcFloatingPointRepresentation) _Byte1;

        /// <summary>
        /// Write data representation to byte array at given offset and return new offset position
        /// </summary>
        /// <param name="buffer">Buffer.</param>
        /// <param name="offset">Offset.</param>
        public int Write(byte[] buffer, int offset)
        {
            // Bytes go out in the order 0, 1, 2, matching the order the UInt24 constructor splits
            // them; the returned offset is three past the given one.
            buffer.Write(offset, _Byte0);
            offset += 1;
            buffer.Write(offset, _Byte1);
            offset += 1;
            buffer.Write(offset, _Byte2);
            offset += 1;
            return offset;
        }
    }
}
