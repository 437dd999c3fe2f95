// Stand-in for Lextm.SharpSnmpLib (not served): an SNMP variable binding and the value types a
// variable-binding list carries (INTEGER, OCTET STRING, IpAddress; ObjectIdentifier is in its own file).
using System;
using System.Net;
using System.Text;

namespace Lextm.SharpSnmpLib
{
    public sealed class Variable
    {
        public Variable(ObjectIdentifier id, ISnmpData data)
        {
            Id = id;
            Data = data;
        }

        public ObjectIdentifier Id { get; }

        public ISnmpData Data { get; }
    }

    public sealed class Integer32 : ISnmpData
    {
        private readonly int _Value;

        /// <summary>Decodes BER two's-complement contents, most significant octet first.</summary>
        public Integer32(byte[] contents)
        {
            if (contents.Length == 0 || contents.Length > 4) throw new ArgumentException("bad integer length");
            _Value = (sbyte)contents[0];
            for (var i = 1; i < contents.Length; i++) _Value = (_Value << 8) | contents[i];
        }

        public override string ToString() => _Value.ToString();
    }

    public sealed class OctetString : ISnmpData
    {
        private readonly byte[] _Raw;

        public OctetString(byte[] raw)
        {
            _Raw = raw;
        }

        public override string ToString() => Encoding.UTF8.GetString(_Raw);
    }

    public sealed class IP : ISnmpData
    {
        private readonly IPAddress _Address;

        public IP(byte[] raw)
        {
            _Address = new IPAddress(raw);
        }

        public override string ToString() => _Address.ToString();
    }
}
