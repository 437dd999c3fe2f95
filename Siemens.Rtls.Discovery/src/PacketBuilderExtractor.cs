using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Siemens.Rtls.Discovery
{
   /// <summary>
   /// Packs and unpacks byte arrays using format strings in the style of Python struct: a leading
   /// byte-order character, then type letters with optional repeat counts.
   /// </summary>
   internal class PacketBuilderExtractor
    {
        #region -- Public methods --
        
        /// <summary>
        /// Wraps the native python struct.pack method.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="inputData">The input data.</param>
        /// <returns>The packed byte array</returns>
        public static byte[] Pack(string format, params object[] inputData)
        {
            // AgnosticGetBytes uses up the format as it goes, so each input value takes the next
            // format item.
            var isFlip = ValidateAndCheckEndianness(format, out var inputDataFormatString);
            var resultBytes = new List<byte>();
            for (var objectItem = 0; objectItem < inputData.Length; objectItem++)
            {
                // A null value is skipped and does not use up a format item.
                if (inputData[objectItem] == null)
                {
                    continue;
                }

                var returnItem = AgnosticGetBytes(ref inputDataFormatString, inputData[objectItem]);
                if (!isFlip && !(inputData[objectItem] is byte[]))
                {
                    // AgnosticGetBytes already reverses each number out of machine order, so it is
                    // turned back where the format asks for machine order. Byte strings keep their
                    // order.
                    returnItem = returnItem.Reverse().ToArray();
                }

                resultBytes.AddRange(returnItem);
            }

            return resultBytes.ToArray();
        }

        /// <summary>
        /// Wraps the native python struct.unpack method.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="bytes">The bytes.</param>
        /// <returns>The unpacked object array</returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="Exception"></exception>
        public static object[] Unpack(string format, byte[] bytes)
        {
            // Numbers are read reversed, as Pack writes them, unless the format asks for machine
            // order.
            var isFlip = ValidateAndCheckEndianness(format, out var inputDataFormatString);
            var totalLength = DeviceDiscoveryUtility.GetFormatStringLength(inputDataFormatString);
            // The byte count must match the format length exactly; longer or shorter input throws
            // before any decoding.
            if (bytes.Length != totalLength)
            {
                throw new ArgumentException("Invalid number of bytes provided it does not match the total length of the format string: " + format);
            }
            var offset = 0;
            var returnValues = new List<object>();
            var specifier = 0;
            foreach (var item in inputDataFormatString.ToCharArray())
            {
                
                if (char.IsDigit(item))
                {
                    if (int.TryParse(item.ToString(), out var specifierNumber))
                    {
                        specifier = specifier == 0 ? specifierNumber : int.Parse(specifier.ToString() + specifierNumber, CultureInfo.InvariantCulture);
                    }
                    continue;
                }
                // A count before any type but 's' repeats it; before 's' it is the length.
                for (var repeat = item == 's' ? 1 : Math.Max(specifier, 1); repeat > 0; repeat--)
                switch (item)
                {
                    case 'q':
                        returnValues.Add(BitConverter.ToInt64(DeviceDiscoveryUtility.TransformedData(bytes, offset, 'q', isFlip)));
                        offset += 8;
                        break;
                    case 'Q':
                        returnValues.Add(BitConverter.ToUInt64(DeviceDiscoveryUtility.TransformedData(bytes, offset, 'Q', isFlip)));
                        offset += 8;
                        break;
                    case 'i':
                        returnValues.Add(BitConverter.ToInt32(DeviceDiscoveryUtility.TransformedData(bytes, offset, 'i', isFlip)));
                        offset += 4;
                        break;
                    case 'I':
                        var tempIByteArray = DeviceDiscoveryUtility.TransformedData (bytes,offset, 'I', isFlip);
                        returnValues.Add(BitConverter.ToUInt32(tempIByteArray));
                        offset += 4;
                        break;
                    case 'h':
                        returnValues.Add(BitConverter.ToInt16(DeviceDiscoveryUtility.TransformedData(bytes, offset, 'h', isFlip)));
                        offset += 2;
                        break;
                    case 'H':
                        var tempHByteArray = DeviceDiscoveryUtility.TransformedData(bytes, offset, 'H', isFlip);
                        returnValues.Add(BitConverter.ToUInt16(tempHByteArray));
                        offset += 2;
                        break;
                    case 'b':
                        var signedSbyteByteArray = new byte[1];
                        Array.Copy(bytes, offset, signedSbyteByteArray, 0, 1);
                        returnValues.Add((sbyte)signedSbyteByteArray[0]);
                        offset += 1;
                        break;
                    case 'B':
                        var unsignedBbyteByteArray = new byte[1];
                        Array.Copy(bytes, offset, unsignedBbyteByteArray, 0, 1);
                        returnValues.Add(unsignedBbyteByteArray[0]);
                        offset += 1;
                        break;
                    case 's':
                        // Copies the counted bytes as-is; without a count one byte is copied, as
                        // GetFormatStringLength counts it.
                        specifier = specifier != 0 ? specifier : 1;
                        var stringByteArray = new byte[specifier];
                        Array.Copy(bytes, offset, stringByteArray, 0, specifier);
                        returnValues.Add(stringByteArray);
                        offset += specifier;
                        specifier = 0;
                        break;
                    case 'x':
                        offset += 1;
                        break;
                    default:
                        throw new ArgumentException($"Invalid format: {format} encountered for the current item : {item}");
                }
                specifier = 0;
            }
            return returnValues.ToArray();
        }

        #endregion -- Public methods --

        /// <summary>
        /// Removes the format identifier from format string.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="formatIdentifier">The format identifier.</param>
        private static void RemoveFormatIdentifierFromFormatString(ref string format, char formatIdentifier)
        {
            var indexNo = format.IndexOf(formatIdentifier, StringComparison.InvariantCulture);
            // Removes everything up to and including the character; its first match may be an
            // earlier occurrence of that character.
            format = format.Substring(indexNo + 1, format.Length - 1);
        }

        /// <summary>
        /// Determines whether [is endian flip required based on format] [the specified endian identifier].
        /// </summary>
        /// <param name="endianIdentifier">The endian identifier.</param>
        /// <returns></returns>
        /// <exception cref="AggregateException">Invalid endian identifier encountered! {endianIdentifier}</exception>
        private static bool IsEndianFlipRequiredBasedOnFormat ( char endianIdentifier)
        {

            switch (endianIdentifier)
            {
                case '<':
                    return !BitConverter.IsLittleEndian;
                case '>':
                // '!' is network order, which is big-endian.
                case '!':
                    return BitConverter.IsLittleEndian;
                default:
                    throw new AggregateException($@"Invalid endian identifier encountered! {endianIdentifier}");
            };
        }

        /// <summary>
        /// Validates the and checks endianness.
        /// </summary>
        /// <param name="format">The format string</param>
        /// <param name="inputDataFormatString">The input data format string.</param>
        /// <returns>Returns whether endian flip is required or not.</returns>
        /// <exception cref="ArgumentNullException">if the format is null or empty.</exception>
        private static bool ValidateAndCheckEndianness ( string format, out string inputDataFormatString )
        {
            if(string.IsNullOrEmpty(format))
                throw new ArgumentNullException("Invalid argument: format");
            // The first character must be '<', '>' or '!', or this throws.
            var isFlip = IsEndianFlipRequiredBasedOnFormat(format[0]);
            inputDataFormatString = format.Substring(1);
            return isFlip;
        }

        /// <summary>
        /// Wrapper method to handle packing of different data types.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="item">The item.</param>
        /// <returns>The byte array</returns>
        /// <exception cref="ArgumentException">
        /// Invalid format encountered for the current item : " + format
        /// or
        /// "Invalid format encountered for the current item : " + format
        /// </exception>
        private static byte[] AgnosticGetBytes(ref string format, object item)
        {
            var specifier = 0;
            var formatItems = format.ToCharArray();
            foreach (var formatItem in formatItems)
            {
                // Each item is removed from the shared format before it is decoded, so the next
                // call starts after it.
                RemoveFormatIdentifierFromFormatString(ref format, formatItem);
                if (int.TryParse(formatItem.ToString(), out var specifierNumber))
                {
                    specifier = specifier == 0 ? specifierNumber : int.Parse(specifier.ToString() + specifierNumber, CultureInfo.InvariantCulture);
                    continue;
                }
                switch (formatItem)
                {
                    case 'q':
                        return BitConverter.GetBytes(Convert.ToInt64(item, CultureInfo.InvariantCulture)).Reverse().ToArray();
                    case 'Q':
                        return BitConverter.GetBytes(Convert.ToUInt64(item, CultureInfo.InvariantCulture)).Reverse().ToArray();
                    case 'i':
                        return BitConverter.GetBytes(Convert.ToInt32(item, CultureInfo.InvariantCulture)).Reverse().ToArray();
                    case 'I':
                        return BitConverter.GetBytes(Convert.ToUInt32(item, CultureInfo.InvariantCulture)).Reverse().ToArray();
                    case 'h':
                        return BitConverter.GetBytes(Convert.ToInt16(item, CultureInfo.InvariantCulture)).Reverse().ToArray();
                    case 'H':
                        return BitConverter.GetBytes(Convert.ToUInt16(item, CultureInfo.InvariantCulture)).Reverse().ToArray();
                    case 'b':
                        return new[] { (byte)Convert.ToSByte(item, CultureInfo.InvariantCulture) };
                    case 'B':
                        return new[] { Convert.ToByte(item, CultureInfo.InvariantCulture) };
                    case 'x':
                        return Array.Empty<byte>();
                    case 's':
                        // A byte array is cut or padded with zeros to the count; without a count it
                        // takes one byte, as GetFormatStringLength counts it.
                        var fieldBytes = new byte[specifier != 0 ? specifier : 1];
                        Array.Copy((byte[])item, fieldBytes, Math.Min(fieldBytes.Length, ((byte[])item).Length));
                        return fieldBytes;
                    default:
                        throw new ArgumentException($"Invalid format encountered for the current item : {format}");
                }
            }

            return Array.Empty<byte>();
        }
    }
}
