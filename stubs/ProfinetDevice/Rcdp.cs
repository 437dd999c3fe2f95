// RCDP device stand-in (test replacement, not a device implementation): the state of one simulated RCDP
// device and its answers to the program's RCDP requests, written from the program's reader (016 LlcPacket,
// RcdpV3Packet, RcdpV3DiscoveryOid, SnmpV2Pdu): IEEE 802.3 frames with LLC/SNAP AA AA 03 00-0A-DC 01-E6 and the
// 149-byte RCDP header (length, version, sequence number, operation code, 143 unused bytes). A Discovery (1) to
// 01-0A-DC-00-00-01 or to the device is answered with DiscoveryAck (2); an SNMP operation (0) to the device carries
// a BER list of variable bindings (an identification none, answered with none): a binding with NULL reads the value,
// any other sets it, and the answer (version 3, the request's sequence number) carries the asked bindings with the
// device's values. Which OID is which comes from the program's RcdpV3DiscoveryOid; the LED flashes while
// DeviceCommIdentify is 300 (what the program's RcdpOperatingUnit checks).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace ProfinetDevice
{
    internal class RcdpDevice
    {
        public static readonly PhysicalAddress Multicast = PhysicalAddress.Parse("01-0A-DC-00-00-01");
        private const int HeaderLength = 149;
        private readonly int _No;
        /// <summary>The device's values by OID: BER tag and contents.</summary>
        private readonly Dictionary<string, (byte tag, byte[] value)> _Values = new Dictionary<string, (byte, byte[])>();

        public RcdpDevice(int no, IPAddress ip, IPAddress mask, IPAddress gateway)
        {
            _No = no;
            Mac = PhysicalAddress.Parse($"02-50-4E-49-01-{no:X2}");
            foreach (var (oid, text) in new[] { ("1.3.6.1.2.1.1.1.0", $"RCDP stand-in device {no}"), ("1.3.6.1.2.1.1.4.0", "test bench contact"),
                ("1.3.6.1.2.1.1.5.0", $"rcdp-standin-{no}"), ("1.3.6.1.2.1.1.6.0", "test bench"), ("1.3.6.1.4.1.15004.4.2.3.1.0", $"RC{no:D8}"),
                ("1.3.6.1.4.1.15004.4.2.3.2.0", "1.0.0"), ("1.3.6.1.4.1.15004.4.2.3.3.0", $"2.1.{no}"),
                ("1.3.6.1.4.1.15004.4.2.3.6.0", "1.0.0"), ("1.3.6.1.4.1.15004.4.2.3.7.0", $"2.1.{no}") })
                _Values[oid] = (0x04, Encoding.UTF8.GetBytes(text));
            _Values["1.3.6.1.4.1.15004.4.2.3.8.0"] = (0x02, new byte[] { 1 }); // configuration revision
            _Values["1.3.6.1.4.1.15004.4.2.4.6.0"] = (0x02, new byte[] { 0 }); // 300 while the LED flashes, else 0
            _Values["1.3.6.1.4.1.15004.4.3.1.1.0"] = (0x40, ip.GetAddressBytes());
            _Values["1.3.6.1.4.1.15004.4.3.1.2.0"] = (0x40, mask.GetAddressBytes());
            _Values["1.3.6.1.4.1.15004.4.3.1.3.0"] = (0x40, gateway.GetAddressBytes());
        }

        public PhysicalAddress Mac { get; }

        public override string ToString()
        {
            string Value(string oid) => _Values[oid].tag == 0x04 ? Encoding.UTF8.GetString(_Values[oid].value)
                : _Values[oid].tag == 0x40 ? new IPAddress(_Values[oid].value).ToString() : Int(_Values[oid].value).ToString();
            return $"rcdp{_No} {Mac} name='{Value("1.3.6.1.2.1.1.5.0")}' ip={Value("1.3.6.1.4.1.15004.4.3.1.1.0")}/{Value("1.3.6.1.4.1.15004.4.3.1.2.0")}" +
                $" gw={Value("1.3.6.1.4.1.15004.4.3.1.3.0")} contact='{Value("1.3.6.1.2.1.1.4.0")}' location='{Value("1.3.6.1.2.1.1.6.0")}'" +
                $" comm-identify={Value("1.3.6.1.4.1.15004.4.2.4.6.0")}";
        }

        private static int Int(byte[] value) => value.Aggregate(0, (v, b) => v << 8 | b);

        /// <summary>
        /// Answers one RCDP request frame <paramref name="f"/> (LLC/SNAP header at 14, RCDP header at 22) sent to
        /// <paramref name="dst"/>; returns the LLC part of the answer, or null when it is not for this device.
        /// </summary>
        public byte[] Rcdp(byte[] f, PhysicalAddress dst)
        {
            const int o = 22;
            if (f.Length < o + HeaderLength || Buf.Be16(f, 20) != 0x01E6 || !(dst.Equals(Mac) || f[o + 5] == 1 && dst.Equals(Multicast)))
                return null;
            var header = new Buf().U8(3).Raw(f[(o + 3)..(o + 5)]);
            switch (f[o + 5])
            {
                case 1: // Discovery
                    Console.WriteLine($"Discovery -> {this}");
                    return Answer(header.U8(2), new byte[0]);
                case 0 when Buf.Be16(f, o) <= HeaderLength: // an identification: no variables
                    Console.WriteLine($"Identification -> {this}");
                    return Answer(header.U8(0), new byte[0]);
                case 0: // SNMP variables: NULL reads, any other value sets
                    var bindings = new Buf();
                    var list = Ber(f, o + HeaderLength, out _);
                    for (var p = 0; p < list.Length; )
                    {
                        var binding = Ber(list, p, out var end);
                        p = end;
                        var id = Ber(binding, 0, out var q);
                        var oid = Oid(id);
                        if (!_Values.ContainsKey(oid)) continue;
                        if (binding[q] != 0x05 && binding[q] == _Values[oid].tag)
                        {
                            _Values[oid] = (binding[q], Ber(binding, q, out _));
                            Console.WriteLine($"rcdp{_No} set {oid}" + (oid.EndsWith(".4.2.4.6.0") ? Int(_Values[oid].value) == 300 ? " LED flashing" : " LED stopped" : ""));
                        }
                        bindings.Raw(Tlv(0x30, Tlv(0x06, id).Concat(Tlv(_Values[oid].tag, _Values[oid].value)).ToArray()));
                    }
                    Console.WriteLine($"Snmp -> {this}");
                    return Answer(header.U8(0), Tlv(0x30, bindings.ToArray()));
                default:
                    return null;
            }
        }

        /// <summary>LLC/SNAP, the RCDP header (length, version 3, sequence number, operation code) and the body.</summary>
        private static byte[] Answer(Buf header, byte[] body) => new Buf().Raw(new byte[] { 0xAA, 0xAA, 0x03, 0x00, 0x0A, 0xDC, 0x01, 0xE6 })
            .U16(HeaderLength + body.Length).Raw(header.ToArray()).Raw(new byte[143]).Raw(body).ToArray();

        /// <summary>Contents of the BER value at <paramref name="p"/> (short or long length); <paramref name="end"/> is the offset after it.</summary>
        private static byte[] Ber(byte[] b, int p, out int end)
        {
            int length = b[p + 1], start = p + 2;
            if (length > 0x80)
                for (length = 0; start < p + 2 + (b[p + 1] & 0x7F); start++) length = length << 8 | b[start];
            end = start + length;
            return b[start..end];
        }

        private static byte[] Tlv(byte tag, byte[] contents) => new Buf().U8(tag)
            .Raw(contents.Length < 0x80 ? new[] { (byte)contents.Length } : new byte[] { 0x82, (byte)(contents.Length >> 8), (byte)contents.Length })
            .Raw(contents).ToArray();

        /// <summary>The dotted form of the BER contents of an OBJECT IDENTIFIER.</summary>
        private static string Oid(byte[] id)
        {
            var ids = new List<uint>();
            uint v = 0;
            foreach (var b in id)
            {
                v = v << 7 | (uint)(b & 0x7F);
                if (b < 0x80) { ids.Add(v); v = 0; }
            }
            return $"{ids[0] / 40}.{ids[0] % 40}." + string.Join(".", ids.Skip(1));
        }
    }
}
