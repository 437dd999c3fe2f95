using System;
using System.Collections.Generic;
using Lextm.SharpSnmpLib;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// SNMP variable bindings carried after the RCDP header: a BER SEQUENCE of SEQUENCE
    /// { OBJECT IDENTIFIER, value }, without the SNMP message and PDU headers.
    /// </summary>
    public class SnmpV2Pdu
    {
        private const byte SequenceTag = 0x30;
        private const byte IntegerTag = 0x02;
        private const byte ObjectIdentifierTag = 0x06;
        private const byte IpAddressTag = 0x40;

        public IList<Variable> Variables { get; private set; } = new List<Variable>();

        /// <summary>
        /// Returns the bindings read from data (bytes after the list are ignored), or null when data
        /// does not start with a well-formed list.
        /// </summary>
        public SnmpV2Pdu ParseSnmpDataWithoutHeader(byte[] data)
        {
            try
            {
                var offset = 0;
                var list = ReadTlv(data, ref offset, SequenceTag, out _);
                var variables = new List<Variable>();
                var listOffset = 0;
                while (listOffset < list.Length)
                {
                    var binding = ReadTlv(list, ref listOffset, SequenceTag, out _);
                    var bindingOffset = 0;
                    var id = ObjectIdentifier.FromBer(ReadTlv(binding, ref bindingOffset, ObjectIdentifierTag, out _));
                    var contents = ReadTlv(binding, ref bindingOffset, null, out var tag);
                    variables.Add(new Variable(id, tag switch
                    {
                        IntegerTag => new Integer32(contents),
                        ObjectIdentifierTag => ObjectIdentifier.FromBer(contents),
                        IpAddressTag => new IP(contents),
                        _ => new OctetString(contents)
                    }));
                }

                Variables = variables;
                return this;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads one BER tag-length-value at offset (short or long length form), checks the tag
        /// when one is expected, and returns the contents.
        /// </summary>
        private static byte[] ReadTlv(byte[] data, ref int offset, byte? expectedTag, out byte tag)
        {
            if (data.Length - offset < 2) throw new ArgumentException("BER value cut short");
            tag = data[offset++];
            if (expectedTag.HasValue && tag != expectedTag) throw new ArgumentException("unexpected BER tag " + tag);
            int length = data[offset++];
            if (length > 0x80)
            {
                var count = length & 0x7F;
                if (count > 3 || data.Length - offset < count) throw new ArgumentException("bad BER length");
                length = 0;
                for (var i = 0; i < count; i++) length = (length << 8) | data[offset++];
            }
            else if (length == 0x80)
            {
                throw new ArgumentException("indefinite BER length");
            }

            if (data.Length - offset < length) throw new ArgumentException("BER value cut short");
            var contents = new byte[length];
            Buffer.BlockCopy(data, offset, contents, 0, length);
            offset += length;
            return contents;
        }
    }
}
