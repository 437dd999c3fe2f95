/*
 * Converts between PROFINET station names and DNS-compatible names in both directions.
 * EncodeStationName lower-cases the name and has EscapeDnsName/EscapeDnsLabel rewrite problem
 * characters as 'x'-prefixed codes. When escaping changed the meaning, it appends a CRC in hex,
 * checks the length limit and applies IDN ASCII conversion. DecodePnNameOfStation reverses this:
 * IDN to Unicode, find and strip the CRC by recomputing it over growing prefixes, then restore
 * characters through UnescapedDnsName and DecodeSpecialCharHex. The escape table and UTF-8 encoder
 * are static state that Initialize creates on first use, and results come back as a
 * ProfinetNameConversionStatus with the text in an out parameter.
 */
using Ixvalia.Pni.Core.Interfaces.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Ixvalia.Pni.Utilities.Converters
{
    public class StationNameConverter
    {
        /// <summary>
        /// Key is the plain character, value is the code written after the 'x' escape character.
        /// For example, "!" is stored as "x1" and a space as "xa".
        /// </summary>
        private static Dictionary<string, string> _dnsLabelEscapeTable;

        /// <summary>
        /// Turns characters into bytes for "xh" hex escapes and for the CRC input, and turns
        /// decoded bytes back into characters.
        /// </summary>
        private static UTF8Encoding _utf8Encoder;

        /// <summary>
        /// Escape character in DNS names.
        /// </summary>
        private const char _dnsLabelEscapeChar = 'x';

        /// <summary> Maximum total length of a DNS name. </summary>
        private const int _dnsNameMaxLength = 240;

        /// <summary>
        /// Label separator, used both to split names and to rejoin them.
        /// </summary>
        private const string _dot = ".";
        /// <summary>
        /// Converts Profinet station name to DNS name.
        /// </summary>
        /// <param name="stationName">Profinet station name.</param>
        /// <param name="output">Output parameter that represents the converted station name.</param>
        /// <returns> ProfinetNameConversionStatus represents the status of the conversion.</returns>
        public static ProfinetNameConversionStatus EncodeStationName(string stationName, out string output)
        {
            if (stationName == null)
                throw new ArgumentNullException("stationName");

            bool checksumRequired;
            string partialResult;
            // Lower-casing happens before escaping, so the escape table and the checksum both
            // operate on lower-case text. This uses the invariant culture's casing rules.
            string nameInDnsStyle = stationName.ToLower(CultureInfo.InvariantCulture);
            // firstNamePart is true, so the special "port-" rule for a leading 'p' applies only to
            // the first label.
            if (EscapeDnsName(nameInDnsStyle, out partialResult, out checksumRequired, true) != ProfinetNameConversionStatus.Success)
            {
                output = null;
                return ProfinetNameConversionStatus.EscapingOfInputFailed;
            }

            string nameWithCRC;
            // Example: "io-dev 1" escapes to "io-devxa1" because the space becomes "xa", so the
            // checksum of that text is appended.
            if (checksumRequired)
            {
                nameWithCRC = partialResult + CalculateCrc(partialResult);
            }
            else
            {
                // With no meaningful escaping, the lower-cased input is used rather than
                // partialResult. So "box" stays "box" even though escaping turned it into "boxx",
                // and no checksum is added.
                nameWithCRC = nameInDnsStyle;
            }

            // Length is checked here and again after IDN conversion, because punycode can make
            // labels with non-ASCII letters longer.
            if (nameWithCRC.Length > _dnsNameMaxLength)
            {
                output = null;
                return ProfinetNameConversionStatus.ProfinetNameLengthAfterConversionIsExceeded;
            }

            StringBuilder dnsNameBuilder = new StringBuilder();
            IdnMapping idnMapping = new IdnMapping();

            string unicodeDnsName;
            try
            {
                string[] labels = nameWithCRC.Split(_dot.ToCharArray());
                if (labels.Length > 0)
                {

                    // The result is discarded. This call only lets IdnMapping reject the last
                    // label on its own, which the catch below reports as InvalidConversionOfInput.
                    _ = idnMapping.GetAscii(labels[labels.Length - 1]);
                }
                // Labels with non-ASCII letters, which escaping leaves in place, become "xn--"
                // punycode labels here.
                unicodeDnsName = idnMapping.GetAscii(nameWithCRC);
            }
            catch (ArgumentException)
            {
                unicodeDnsName = null;
                output = null;
                return ProfinetNameConversionStatus.InvalidConversionOfInput;
            }

            dnsNameBuilder.Append(unicodeDnsName);

            if (dnsNameBuilder.Length > _dnsNameMaxLength)
            {
                output = null;
                return ProfinetNameConversionStatus.ProfinetNameLengthAfterConversionIsExceeded;
            }

            output = dnsNameBuilder.ToString();

            return ProfinetNameConversionStatus.Success;
        }

        /// <summary>
        /// Tries to convert DNS name to a Profinet station name
        /// </summary>
        /// <param name="input">DNS name of a Profinet station.</param>
        /// <param name="output">Output parameter representing converted Profinet station name.</param>
        /// <returns>ProfinetNameConversionStatus which indicates the status of the conversion.</returns>
        public static ProfinetNameConversionStatus DecodePnNameOfStation(string input, out string output)
        {
            // On failure, output echoes the input so callers still have the original text.
            if (string.IsNullOrEmpty(input))
            {
                output = input;
                return ProfinetNameConversionStatus.InvalidPnNameOfStation;
            }

            IdnMapping idnMapping = new IdnMapping();

            string utf8Name = null;
            string[] labels;
            bool pnStationNameFound;
            StringBuilder dnsNameBuilder;

            try
            {
                // Everything from the first NUL character onward is cut off. An index of 0 is not
                // cut, so a name that starts with NUL is passed to GetUnicode unchanged.
                var indexOfZero = input.IndexOf('\0');
                if (indexOfZero > 0)
                {
                    input = input.Substring(0, indexOfZero);
                }

                // Undoes punycode; a malformed ACE label raises ArgumentException.
                utf8Name = idnMapping.GetUnicode(input);
            }
            catch (ArgumentException)
            {
                output = input;
                return ProfinetNameConversionStatus.InvalidPnNameOfStation;
            }

            // Only the labels are lower-cased; utf8Name itself keeps its case for the
            // checksum-not-found result.
            labels = utf8Name.ToLower(CultureInfo.InvariantCulture).Split('.');

            pnStationNameFound = false;
            dnsNameBuilder = new StringBuilder();
            // The labels are rebuilt one at a time, with dots between them. After each label, the
            // last four characters are tested as the CRC of everything before them, so the
            // checksum is found at the end of whichever label carries it. Example: "io-devxa1"
            // followed by its four CRC digits matches on the first label.
            for (int i = 0; i < labels.Length; i++)
            {
                dnsNameBuilder.Append(labels[i]);

                // Fewer than four characters cannot yet hold a checksum.
                if (dnsNameBuilder.Length >= 4)
                {
                    string dnsString = dnsNameBuilder.ToString();
                    string dnsStringWithoutCRC = dnsString.Substring(0, dnsString.Length - 4);
                    string dnsCRC = dnsString.Substring(dnsString.Length - 4, 4);

                    if (CalculateCrc(dnsStringWithoutCRC) == dnsCRC)
                    {
                        pnStationNameFound = true;

                        // Only the matched label loses its four CRC characters. Labels after it
                        // are kept and rejoined below.
                        labels[i] = labels[i].Substring(0, labels[i].Length - 4);

                        break;
                    }
                }
                dnsNameBuilder.Append(_dot);
            }

            // Names encoded without escaping carry no checksum, so they end here with the
            // unescaped Unicode name in output.
            if (pnStationNameFound == false)
            {
                output = utf8Name;
                return ProfinetNameConversionStatus.PnNameOfStationChecksumNotFound;
            }

            // The labels, now without the CRC, are rejoined and the 'x' escapes are turned back
            // into characters.
            return UnescapedDnsName(string.Join(_dot, labels), out output);
        }

        /// <summary>
        /// Creates the shared encoder and escape table only when they are still null, so repeated
        /// calls reuse the same instances.
        /// </summary>
        private static void Initialize()
        {
            if (_utf8Encoder == null)
            {
                _utf8Encoder = new UTF8Encoding();
            }

            if (_dnsLabelEscapeTable == null)
            {
                _dnsLabelEscapeTable = new Dictionary<string, string>();

                // An empty label is written as "x3". The decoder maps "x3" back to an empty
                // string, so the label reappears between its dots.
                _dnsLabelEscapeTable.Add(string.Empty, "3");
                _dnsLabelEscapeTable.Add(" ", "a");
                _dnsLabelEscapeTable.Add("!", "1");
                _dnsLabelEscapeTable.Add("\"", "c");
                _dnsLabelEscapeTable.Add("#", "e");
                _dnsLabelEscapeTable.Add("$", "f");
                _dnsLabelEscapeTable.Add("%", "g");
                _dnsLabelEscapeTable.Add("&", "i");
                _dnsLabelEscapeTable.Add("'", "j");
                _dnsLabelEscapeTable.Add("(", "k");
                _dnsLabelEscapeTable.Add(")", "l");
                _dnsLabelEscapeTable.Add("*", "m");
                _dnsLabelEscapeTable.Add("+", "n");
                _dnsLabelEscapeTable.Add(",", "o");
                _dnsLabelEscapeTable.Add("-", "q");
                _dnsLabelEscapeTable.Add("/", "r");
                // Digits get two-character codes starting with 'd'. They are escaped only at the
                // start of a label.
                _dnsLabelEscapeTable.Add("0", "d0");
                _dnsLabelEscapeTable.Add("1", "d1");
                _dnsLabelEscapeTable.Add("2", "d2");
                _dnsLabelEscapeTable.Add("3", "d3");
                _dnsLabelEscapeTable.Add("4", "d4");
                _dnsLabelEscapeTable.Add("5", "d5");
                _dnsLabelEscapeTable.Add("6", "d6");
                _dnsLabelEscapeTable.Add("7", "d7");
                _dnsLabelEscapeTable.Add("8", "d8");
                _dnsLabelEscapeTable.Add("9", "d9");
                _dnsLabelEscapeTable.Add(":", "s");
                _dnsLabelEscapeTable.Add(";", "t");
                _dnsLabelEscapeTable.Add("<", "4");
                _dnsLabelEscapeTable.Add("=", "v");
                _dnsLabelEscapeTable.Add(">", "w");
                _dnsLabelEscapeTable.Add("?", "y");
                _dnsLabelEscapeTable.Add("@", "z");
                _dnsLabelEscapeTable.Add("[", "2");
                _dnsLabelEscapeTable.Add("\\", "u");
                _dnsLabelEscapeTable.Add("]", "5");
                _dnsLabelEscapeTable.Add("_", "b");
                _dnsLabelEscapeTable.Add("`", "6");
                // 'p' and 'x' map to themselves. "xp" marks an escaped leading 'p' and "xx" stands
                // for a literal 'x'.
                _dnsLabelEscapeTable.Add("p", "p");
                _dnsLabelEscapeTable.Add("x", "x");
                _dnsLabelEscapeTable.Add("{", "7");
                _dnsLabelEscapeTable.Add("|", "8");
                _dnsLabelEscapeTable.Add("}", "9");
            }
        }

        /// <summary>
        /// Walks the text once and copies ordinary characters. Each 'x' must start either an "xh"
        /// hex sequence or a table code, otherwise the name is rejected as InvalidEscapeSequence
        /// with output set to the input.
        /// </summary>
        private static ProfinetNameConversionStatus UnescapedDnsName(string input, out string output)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            Initialize();
            StringBuilder returnNameBuilder = new StringBuilder();

            int readIndex = 0;
            while (readIndex < input.Length)
            {
                if (input[readIndex] == _dnsLabelEscapeChar)
                {
                    if (readIndex + 1 < input.Length)
                    {
                        // "xh" needs at least one more character. An "xh" at the very end falls
                        // through to the table lookup, where 'h' matches no code.
                        if (input[readIndex + 1] == 'h' && readIndex + 2 < input.Length)
                        {
                            // unescaping \xh0102 
                            readIndex += 2;

                            string tempString;
                            // readIndex is passed by ref and comes back positioned just after the
                            // hex bytes that were consumed.
                            var decodeResult = DecodeSpecialCharHex(input, ref readIndex, out tempString);

                            if (decodeResult != ProfinetNameConversionStatus.Success)
                            {
                                output = input;
                                return decodeResult;
                            }

                            returnNameBuilder.Append(tempString);
                        }
                        else
                        {
                            bool found = false;
                            // No code is a prefix of another (all two-character codes start with
                            // 'd', which is not a code by itself), so the first match is the only
                            // one whatever the enumeration order. The bounds test makes sure the
                            // whole code fits before Substring reads it. Example: "xd3" gives "3".
                            foreach (KeyValuePair<string, string> item in _dnsLabelEscapeTable)
                            {
                                if (readIndex + item.Value.Length < input.Length && item.Value == input.Substring(readIndex + 1, item.Value.Length))
                                {
                                    returnNameBuilder.Append(item.Key);
                                    readIndex += item.Value.Length + 1;
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                output = input;
                                return ProfinetNameConversionStatus.InvalidEscapeSequence;
                            }
                        }
                    }
                    else
                    {
                        // A lone 'x' at the end of the name is not a complete escape.
                        output = input;
                        return ProfinetNameConversionStatus.InvalidEscapeSequence;
                    }
                }
                else
                {
                    returnNameBuilder.Append(input[readIndex]);
                    readIndex++;
                }
            }

            output = returnNameBuilder.ToString();
            return ProfinetNameConversionStatus.Success;
        }

        /// <summary>
        /// Reads one UTF-8 encoded character from lower-case hex pairs starting at bufIndex and
        /// moves bufIndex past the bytes it used. Hex characters after those bytes are left in
        /// place for the caller to copy as plain text.
        /// </summary>
        private static ProfinetNameConversionStatus DecodeSpecialCharHex(string inBuffer, ref int bufIndex, out string outString)
        {
            int count = 0;
            // Counts up to eight hex characters (four bytes, the longest UTF-8 sequence). Only
            // digits and lower-case a-f count.
            for (; count < 8 &&
                bufIndex + count < inBuffer.Length &&
                (Char.IsDigit(inBuffer[bufIndex + count]) ||
                (inBuffer[bufIndex + count] >= 'a' && inBuffer[bufIndex + count] <= 'f'));
                count++)
            { ; }

            // Rounded down to whole byte pairs; for example, five hex characters give two bytes.
            count = (count / 2) * 2; // Can't have partial codes.

            if (count <= 0)
            {
                outString = null;
                return ProfinetNameConversionStatus.InvalidEscapeSequence;
            }

            byte[] bytes = new byte[4];
            bytes[0] = byte.Parse(inBuffer.Substring(bufIndex, 2), NumberStyles.HexNumber);

            int codePointLen;

            // The byte length comes from the lead byte: 0xxxxxxx is 1 byte, 110xxxxx is 2,
            // 1110xxxx is 3, 11110xxx is 4. A continuation byte or any other pattern in lead
            // position is rejected.
            if ((bytes[0] & 0x80) == 0)
                codePointLen = 1;
            else if ((bytes[0] & 0xe0) == 0xc0)
                codePointLen = 2;
            else if ((bytes[0] & 0xf0) == 0xe0)
                codePointLen = 3;
            else if ((bytes[0] & 0xf8) == 0xf0)
                codePointLen = 4;
            else
            {
                outString = null;
                return ProfinetNameConversionStatus.ProfinetNameHasInvalidUft8Character;
            }

            // Example: lead byte "e2" needs three bytes, so "xhe282" (only two pairs) fails here.
            if (codePointLen > count / 2)
            {
                outString = null;
                return ProfinetNameConversionStatus.ProfinetNameHasInvalidUft8Character;
            }

            bufIndex += 2;

            // The continuation bytes fill bytes[1..codePointLen-1]. The earlier count check
            // ensures these Substring calls stay within the counted hex characters.
            for (int j = 2; j < codePointLen * 2; j += 2)
            {
                bytes[j / 2] = byte.Parse(inBuffer.Substring(bufIndex, 2), NumberStyles.HexNumber);
                bufIndex += 2;
            }

            try
            {
                // Example: the bytes c3 a9 decode to "é".
                outString = _utf8Encoder.GetString(bytes, 0, codePointLen);
            }
            catch (ArgumentException)
            {
                outString = null;
                return ProfinetNameConversionStatus.ProfinetNameHasInvalidUft8Character;
            }

            return ProfinetNameConversionStatus.Success;
        }

        /// <summary>
        /// Splits on dots, escapes each label and rejoins with dots. escapingNeeded is true if any
        /// label needed real escaping, and the first failing label's status is returned.
        /// </summary>
        private static ProfinetNameConversionStatus EscapeDnsName(string input, out string output, out bool escapingNeeded, bool firstNamePart)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            string[] labels;
            StringBuilder builder;

            labels = input.Split('.');
            builder = new StringBuilder();

            escapingNeeded = false;

            for (int i = 0; i < labels.Length; i++)
            {
                bool partEscapingNeeded;
                string partResult;
                ProfinetNameConversionStatus conversionResult;

                // Only label 0 is treated as the first label, and only when firstNamePart is set.
                conversionResult = EscapeDnsLabel(labels[i], out partResult, out partEscapingNeeded, (firstNamePart && (i == 0)));
                if (conversionResult != ProfinetNameConversionStatus.Success)
                {
                    output = null;
                    return conversionResult;
                }

                if (partEscapingNeeded)
                {
                    escapingNeeded = true;
                }

                builder.Append(partResult);

                if (i < labels.Length - 1)
                {
                    builder.Append('.');
                }
            }

            output = builder.ToString();

            return ProfinetNameConversionStatus.Success;
        }

        /// <summary>
        /// Escapes one label character by character. Table characters get 'x' plus their code,
        /// other non-alphanumeric characters get "xh" plus lower-case UTF-8 hex, and letters and
        /// digits otherwise pass through. escapingNeeded reports whether anything other than a
        /// doubled 'x' was written.
        /// </summary>
        private static ProfinetNameConversionStatus EscapeDnsLabel(string input, out string output, out bool escapingNeeded, bool firstLabel)
        {
            Initialize();
            StringBuilder builder = new StringBuilder();
            escapingNeeded = false;

            // An empty label becomes "x3". The loop below then has nothing to process.
            if (input.Length == 0)
            {
                escapingNeeded = true;

                _dnsLabelEscapeTable.TryGetValue(string.Empty, out string result);
                builder.Append(_dnsLabelEscapeChar);
                builder.Append(result);
            }

            int index = 0;
            while (index < input.Length)
            {
                int indexGain = 1;
                if (_dnsLabelEscapeTable.TryGetValue(input[index].ToString(), out string escapedByEscapeTable))
                {
                    // These table characters stay literal: '-' anywhere except first or last, any
                    // digit except at index 0, and 'p' unless it starts the first label and the
                    // label matches "port-" plus digits to the end or plus exactly three digits.
                    // Example: first label "port-123" becomes "xport-123".
                    if ((input[index] == '-' && index != 0 && index != input.Length - 1) ||
                        (Char.IsDigit(input[index]) && index != 0) ||
                        (input[index] == 'p' && (!firstLabel || index != 0 || !Regex.Match(input, @"^port-(\d*$|\d{3})").Success)))
                    {
                        builder.Append(input[index]);
                    }
                    else
                    {
                        builder.Append(_dnsLabelEscapeChar);
                        builder.Append(escapedByEscapeTable);
                        // A literal 'x' is doubled to "xx" without counting as escaping, so it
                        // alone adds no checksum.
                        if (escapedByEscapeTable != _dnsLabelEscapeChar.ToString())
                        {
                            escapingNeeded = true;
                        }
                    }
                }
                else if (!Char.IsLetterOrDigit(input[index]) && input[index] != '-' && input[index] != '.')
                {
                    // Reached for characters such as '~' that are neither table entries nor
                    // letters or digits; '~' becomes "xh7e".
                    escapingNeeded = true;

                    // A surrogate pair is encoded as one character and consumes two chars. A high
                    // surrogate with no low surrogate after it makes the whole name fail.
                    if (Char.IsHighSurrogate(input[index]))
                    {
                        if ((index + 1 >= input.Length) || !Char.IsLowSurrogate(input[index + 1]))
                        {
                            output = null;
                            return ProfinetNameConversionStatus.ProfinetNameHasInvalidUft8Character;
                        }

                        indexGain = 2;
                    }

                    byte[] bytes = new byte[4];
                    // The four-byte buffer holds the longest UTF-8 sequence one character can
                    // produce.
                    var byteCounter = _utf8Encoder.GetBytes(input, index, indexGain, bytes, 0);

                    builder.Append(_dnsLabelEscapeChar);
                    builder.Append('h');

                    for (int i = 0; i < byteCounter; i++)
                    {
                        // Each byte is written as two lower-case hex digits, matching what
                        // DecodeSpecialCharHex accepts.
                        builder.Append($"{bytes[i]:x2}");
                    }
                }
                else
                {
                    // Letters, including non-ASCII ones like 'é', are kept here and are later
                    // converted by IdnMapping.
                    builder.Append(input[index]);
                }

                index += indexGain;
            }

            output = builder.ToString();
            return ProfinetNameConversionStatus.Success;
        }

        /// <summary>
        /// Computes the checksum over the UTF-8 bytes of the text exactly as it was escaped.
        /// </summary>
        private static string CalculateCrc(string input)
        {
            Initialize();
            var result = CrcUtilities.CalculateCrc(_utf8Encoder.GetBytes(input));
            // "x4" pads to at least four lower-case hex digits. The decoder compares exactly the
            // last four characters of a name.
            return $"{result:x4}";
        }
    }
}
