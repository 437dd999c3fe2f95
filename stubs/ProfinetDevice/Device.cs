// PROFINET device stand-in (test replacement, not a device implementation): the state of one simulated
// device and its DCP (Discovery and basic Configuration Protocol, EtherType 0x8892) service:
// Identify (all / filtered), Get and Set, written from the DCP frame layout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;

namespace ProfinetDevice
{
    /// <summary>Byte writer; multi-byte values big-endian unless little-endian is asked for.</summary>
    internal class Buf : List<byte>
    {
        public Buf U8(int v) { Add((byte)v); return this; }
        public Buf U16(int v, bool le = false) { var b = new[] { (byte)(v >> 8), (byte)v }; if (le) Array.Reverse(b); AddRange(b); return this; }
        public Buf U32(uint v, bool le = false) { var b = new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; if (le) Array.Reverse(b); AddRange(b); return this; }
        public Buf Raw(byte[] b) { AddRange(b); return this; }
        public Buf Str(string s, int len) => Raw(Encoding.ASCII.GetBytes((s ?? "").PadRight(len).Substring(0, len)));
        public Buf Uuid(Guid g, bool le) => Raw(g.ToByteArray(!le));
        public static int Be16(byte[] b, int o) => b[o] << 8 | b[o + 1];
    }

    internal class Device
    {
        public static readonly PhysicalAddress DcpMulticast = PhysicalAddress.Parse("01-0E-CF-00-00-00");
        private readonly int _No;
        private readonly IPAddress _FactoryIp, _FactoryMask, _FactoryGateway;

        public Device(int no, IPAddress ip, IPAddress mask, IPAddress gateway)
        {
            _No = no;
            Mac = PhysicalAddress.Parse($"02-50-4E-49-00-{no:X2}");
            (_FactoryIp, _FactoryMask, _FactoryGateway) = (ip, mask, gateway);
            VendorId = 0x0FFE;
            DeviceId = (ushort)(0x0100 + no);
            TypeOfStation = "PNI stand-in device";
            OrderId = $"PNI-STANDIN-{no:D3}";
            SerialNumber = $"SN{no:D8}";
            Factory();
            Name = $"pni-standin-{no}";
        }

        public PhysicalAddress Mac { get; }
        public string Name, TypeOfStation, OrderId, SerialNumber, TagFunction, TagLocation, Date, Descriptor;
        public IPAddress Ip, Mask, Gateway;
        public bool Dhcp;
        public byte[] DhcpData = new byte[0];
        public ushort VendorId, DeviceId;
        public DateTime BlinkUntil;

        /// <summary>Reset to factory: no name, the start address, DHCP off, I&amp;M1..3 as shipped.</summary>
        private void Factory()
        {
            Name = "";
            (Ip, Mask, Gateway, Dhcp, DhcpData) = (_FactoryIp, _FactoryMask, _FactoryGateway, false, new byte[0]);
            (TagFunction, TagLocation, Date, Descriptor) = ($"function {_No}", "test bench", "2026-01-01 00:00", $"stand-in device {_No}");
        }

        public override string ToString() =>
            $"dev{_No} {Mac} name='{Name}' ip={Ip}/{Mask} gw={Gateway} dhcp={Dhcp}";

        /// <summary>Data (after BlockInfo) and BlockInfo of each block this device reports, by option/suboption.</summary>
        private Dictionary<(int, int), (int info, byte[] data)> Blocks()
        {
            var ipInfo = Dhcp ? 2 : Ip.Equals(IPAddress.Any) ? 0 : 1;
            var blocks = new Dictionary<(int, int), (int, byte[])>
            {
                [(2, 1)] = (0, Encoding.ASCII.GetBytes(TypeOfStation)),
                [(2, 2)] = (0, Encoding.ASCII.GetBytes(Name)),
                [(2, 3)] = (0, new Buf().U16(VendorId).U16(DeviceId).ToArray()),
                [(2, 4)] = (0, new byte[] { 0x01, 0x00 }), // role: IO device
                [(1, 2)] = (ipInfo, new Buf().Raw(Ip.GetAddressBytes()).Raw(Mask.GetAddressBytes()).Raw(Gateway.GetAddressBytes()).ToArray()),
            };
            if (Dhcp)
                blocks[(3, 61)] = (0, DhcpData);
            return blocks;
        }

        private static void Block(Buf b, int opt, int sub, int info, byte[] data)
        {
            b.U8(opt).U8(sub).U16(2 + data.Length).U16(info).Raw(data);
            if (data.Length % 2 == 1) b.U8(0);
        }

        private static void Response(Buf b, int opt, int sub, int error)
        {
            b.U8(5).U8(4).U16(3).U8(opt).U8(sub).U8(error).U8(0);
        }

        /// <summary>
        /// Answers one DCP request (frame bytes from the ServiceID at <paramref name="o"/>) sent to
        /// <paramref name="dst"/>; returns the DCP part of the response, or null when it is not for this device.
        /// </summary>
        public byte[] Dcp(byte[] f, int o, PhysicalAddress dst)
        {
            int service = f[o], end = Math.Min(f.Length, o + 10 + Buf.Be16(f, o + 8));
            bool toMe = dst.Equals(Mac);
            if (f[o + 1] != 0 || !(toMe || service == 5 && dst.Equals(DcpMulticast)))
                return null;
            var reply = new Buf();
            var blocks = Blocks();
            int p = o + 10;
            switch (service)
            {
                case 5: // Identify: every filter block must match (All matches any device)
                    for (; p + 4 <= end; p += 4 + Buf.Be16(f, p + 2) + Buf.Be16(f, p + 2) % 2)
                    {
                        var key = (f[p], f[p + 1]);
                        var data = f.Skip(p + 4).Take(Buf.Be16(f, p + 2)).ToArray();
                        if (key != (0xFF, 0xFF) && !(blocks.TryGetValue(key, out var own) && own.data.SequenceEqual(data)))
                            return null;
                    }
                    foreach (var kv in blocks) Block(reply, kv.Key.Item1, kv.Key.Item2, kv.Value.info, kv.Value.data);
                    Console.WriteLine($"Identify -> {this}");
                    break;
                case 3: // Get: list of option/suboption pairs
                    for (; p + 2 <= end; p += 2)
                    {
                        if (blocks.TryGetValue((f[p], f[p + 1]), out var own))
                            Block(reply, f[p], f[p + 1], own.info, own.data);
                        else
                            Response(reply, f[p], f[p + 1], f[p] == 3 ? 3 : 2);
                    }
                    Console.WriteLine($"Get -> {this}");
                    break;
                case 4: // Set: each block carries BlockQualifier and the value
                    for (; p + 4 <= end; p += 4 + Buf.Be16(f, p + 2) + Buf.Be16(f, p + 2) % 2)
                    {
                        var data = f.Skip(p + 4).Take(Buf.Be16(f, p + 2)).ToArray();
                        Response(reply, f[p], f[p + 1], Set(f[p], f[p + 1], data));
                    }
                    Console.WriteLine($"Set -> {this}");
                    break;
                default:
                    return null;
            }
            return new Buf().U8(service).U8(1).Raw(f.Skip(o + 2).Take(4).ToArray()).U16(0).U16(reply.Count).Raw(reply.ToArray()).ToArray();
        }

        /// <summary>Applies one Set block; returns the DCP BlockError (0 = ok).</summary>
        private byte Set(int opt, int sub, byte[] data)
        {
            if (data.Length < 2) return 5;
            switch ((opt, sub))
            {
                case (5, 1): case (5, 2): // start / end of transaction
                    return 0;
                case (1, 2):
                    if (data.Length < 14) return 5;
                    Ip = new IPAddress(data[2..6]);
                    Mask = new IPAddress(data[6..10]);
                    Gateway = new IPAddress(data[10..14]);
                    Dhcp = false;
                    return 0;
                case (2, 2):
                    var name = Encoding.ASCII.GetString(data, 2, data.Length - 2);
                    if (name.Length > 240 || !Regex.IsMatch(name, "^([a-z0-9]([a-z0-9-]*[a-z0-9])?(\\.|$))*$"))
                        return 5;
                    Name = name;
                    return 0;
                case (3, 61): // 0x3D, length, client-id type, client id; type 5 (none) switches DHCP off
                    DhcpData = data[2..];
                    Dhcp = DhcpData.Length > 2 && DhcpData[0] == 61 && DhcpData[2] != 5;
                    return 0;
                case (5, 3): // signal: flash the LED for 3 s
                    BlinkUntil = DateTime.Now.AddSeconds(3);
                    Console.WriteLine($"dev{_No} LED flashing until {BlinkUntil:HH:mm:ss}");
                    return 0;
                case (5, 5): case (5, 6): // reset to factory
                    Factory();
                    return 0;
                default:
                    return (byte)(opt is 1 or 2 or 3 or 5 ? 2 : 1);
            }
        }
    }
}
