/*
 * Packs 16-bit values into a byte array, two bytes per value, in the chosen byte order. No values
 * give an empty array. An endianness other than the two handled here leaves the buffer all zeros.
 */
using PacketDotNet.Utils.Converters;

namespace Ixvalia.Pni.Discovery.Utils
{
    public class BytesUtils
    {
        #region ~ Static Methods ~

        public static byte[] BuildBytes(Endianness endianness = Endianness.BigEndian, params ushort[] parameters)
        {
            var buffer = new byte[parameters.Length * 2];
            var offset = 0;
            switch (endianness)
            {
                case Endianness.LittleEndian:
                    for (var i = 0; i < parameters.Length; i++)
                    {
                        // Low byte first: 0x1234 becomes 0x34, 0x12.
                        buffer[offset++] = (byte)(parameters[i] % 256);
                        buffer[offset++] = (byte)(parameters[i] / 256);
                    }
                    break;

                case Endianness.BigEndian:
                    for (var i = 0; i < parameters.Length; i++)
                    {
                        // High byte first: 0x1234 becomes 0x12, 0x34.
                        buffer[offset++] = (byte)(parameters[i] / 256);
                        buffer[offset++] = (byte)(parameters[i] % 256);
                    }
                    break;
            }

            return buffer;
        }

        #endregion
    }
}
