using System;
using System.Globalization;
using System.Linq;

namespace Siemens.Rtls.Discovery
{
    /// <summary>
    /// Utility class providing common operations
    /// </summary>
    internal static class DeviceDiscoveryUtility
    {
        /// <summary>
        /// Transforms the byte array into a reverse order of bytes.
        /// </summary>
        /// <param name="source">The source byte collection from which the data needs to be transformed.</param>
        /// <param name="position">The position from where the byte must be copied from.</param>
        /// <param name="type">The type of transformation I -> Int H-> Short like uint ushort etc</param>
        /// <param name="isReversed">Whether the bytes are reversed or kept in their order.</param>
        /// <returns>Transformed byte array</returns>
        public static byte[] TransformedData ( byte[] source, int position, char type, bool isReversed)
        {
            // Only the number types have a size; any other type gives -1 and the array allocation
            // below throws.
            var size = GetSize(type);
            var endian = new byte[size];
            // Example: 'H' at offset 4 copies bytes 4 and 5, then, when isReversed, reverses them
            // into host order on little-endian machines.
            Array.ConstrainedCopy(source, position, endian, 0, size);
            var transformData = isReversed ? endian.Reverse().ToArray() : endian;
            return transformData;
        }

        /// <summary>
        /// Gets the size based on their type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The size of the type.</returns>
        public static int GetSize (char type)
        {
            // Sizes in bytes; -1 marks an unsupported type.
            switch (type)
            {
                case 'H':
                case 'h':
                    return 2;
                case 'I':
                case 'i':
                    return 4;
                case 'Q':
                case 'q':
                    return 8;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Returns the length of the format string.
        /// </summary>
        /// <param name="format">The format</param>
        /// <returns>The length of the format string provided.</returns>
        /// <exception cref="ArgumentNullException">if the format string is empty.</exception>
        /// <exception cref="ArgumentException">if the format string contains invalid identifier.</exception>
        public static int GetFormatStringLength ( string format )
        {
            // The format here has already lost its leading byte-order character.
            if (string.IsNullOrEmpty(format))
                throw new ArgumentNullException("Invalid argument: format");
            var specifier = 0;
            var noOfBytes = 0;
            var characters = format.ToCharArray();
            foreach (var character in characters)
            {
                // Every character must be a letter or digit; punctuation throws.
                if (!char.IsLetterOrDigit(character))
                    throw new ArgumentException(string.Format("Invalid format identifier encountered {0}", character));
                if (int.TryParse(character.ToString(), out var specifierNumber))
                {
                    // Digits accumulate into a repeat count, so "48s" gives 4 then 48, and the
                    // type after it uses and clears it.
                    specifier = specifier == 0 ? specifierNumber : int.Parse(specifier.ToString() + specifierNumber, CultureInfo.InvariantCulture);
                    continue;
                }
                // A count before any type but 's' repeats it; before 's' it is the length.
                for (var repeat = character == 's' ? 1 : Math.Max(specifier, 1); repeat > 0; repeat--)
                switch (character)
                {
                    case 'Q':
                    case 'q':
                        noOfBytes += 8;
                        break;
                    case 'I':
                    case 'i':
                        noOfBytes += 4;
                        break;
                    case 'H':
                    case 'h':
                        noOfBytes += 2;
                        break;
                    case 'B':
                    case 'b':
                    // A pad byte counts towards the length even though Unpack returns no value for
                    // it.
                    case 'x':
                        noOfBytes += 1;
                        break;
                    case 's':
                        noOfBytes += specifier != 0 ? specifier : 1;
                        specifier = 0;
                        break;
                    default:
                        // Other letters add nothing here; Unpack throws on them later.
                        noOfBytes += 0;
                        break;
                }
                specifier = 0;
            }
            return noOfBytes;
        }
    }

}
