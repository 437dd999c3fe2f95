// RTLS device stand-in for tests: a plain console program standing in for RTLS locating devices, not a
// device implementation. It keeps the state of --devices devices (IP, subnet mask depth, gateway,
// locating-manager IP, DHCP, MAC, TCP port, firmware) and answers, from that state:
// - discovery: UDP 30718 (broadcast or unicast), 00 00 00 F8 -> F9 + 120-byte setup record,
//   00 00 00 F6 -> F7 + 26-byte firmware record, 00 00 00 FA + record -> FB (keeps the connect mode);
// - configuration: TCP on the device's own port and on 1010; frames 7F .. 8F (1B escapes), 7F 01 8F ->
//   6-byte node address; PMGR port 2 carrying SMGR service messages: ID block (service 1), and DIAG APK
//   calls that read (APK 0x21 network, 0x23 identity) or write (APK 0x22, 4 bytes at an offset) the
//   values of the dataset Siemens.Rtls.Configuration ships (LOCATOR_0001_01000000), save (0x30, 0x31)
//   and soft reset (0x32: drops the link and listens again on the new address).
// Run as root (port 1010), on loopback (scan interface lo: all of 127/8 is local):
//   dotnet RtlsDevice.dll [--ip 127.0.0.11] [--devices 2] [--port 10001] [--depth 8 (host bits)]
//       [--gateway 127.0.0.254] [--lm 127.0.0.1] [--no-tcp n]
// or in the PROFINET stand-in's namespace (scan interface pni0; the discovery broadcast goes to
// 192.168.250.255), where a local route makes the devices' addresses local without touching .1, .2, .11..:
//   ip netns exec pnidev ip route add local 192.168.250.96/27 dev lo
//   ip netns exec pnidev dotnet RtlsDevice.dll --ip 192.168.250.101 --gateway 192.168.250.1 --lm 192.168.250.1
// Device n takes the n-th address from --ip, port --port + n - 1 and MAC 02:52:54:4C:53:0n. Device --no-tcp
// answers discovery but no TCP connect. A soft reset moves a device to its new IP, which must be local too.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RtlsDevice
{
    internal class Device
    {
        private const int UdpPort = 30718, ResetPort = 1010;
        public int No;
        public IPAddress Ip, Gateway, LocatingManager;
        public int MaskDepth;
        public bool Dhcp;
        public byte[] Mac;
        public ushort Port;
        public byte[] Firmware = { 0x06, 0x12 };
        public byte ConnectMode = 0xC5;
        public bool NoTcp;
        private UdpClient _Udp;
        private readonly List<TcpListener> _Listeners = new List<TcpListener>();

        public override string ToString() =>
            $"device {No}: ip={Ip}/{MaskDepth} host bits gw={Gateway} lm={LocatingManager} dhcp={Dhcp} port={Port} mac={BitConverter.ToString(Mac)}";

        public byte[] SetupRecord()
        {
            var r = new byte[120];
            (Dhcp ? IPAddress.Any : Ip).GetAddressBytes().CopyTo(r, 0);
            r[6] = (byte)MaskDepth;
            Gateway.GetAddressBytes().CopyTo(r, 12);
            r[20] = (byte)Port; r[21] = (byte)(Port >> 8);
            LocatingManager.GetAddressBytes().CopyTo(r, 24);
            r[28] = ConnectMode;
            return r;
        }

        public byte[] FirmwareRecord()
        {
            var r = new byte[26];
            Firmware.CopyTo(r, 2);
            Mac.CopyTo(r, 20);
            return r;
        }

        /// <summary>Answer to a discovery / XPort datagram, or null for none.</summary>
        public byte[] Answer(byte[] q)
        {
            if (q.Length < 4) return null;
            switch (q[3])
            {
                case 0xF8: return new byte[] { 0, 0, 0, 0xF9 }.Concat(SetupRecord()).ToArray();
                case 0xF6: return new byte[] { 0, 0, 0, 0xF7 }.Concat(FirmwareRecord()).ToArray();
                case 0xFA:
                    if (q.Length > 4 + 28) ConnectMode = q[4 + 28];
                    return new byte[] { 0, 0, 0, 0xFB };
            }
            return null;
        }

        private static readonly Dictionary<(int apk, int id), string> Names = new Dictionary<(int, int), string>
        {
            [(0x21, 1)] = "DHCP", [(0x21, 2)] = "IP_Addr", [(0x21, 3)] = "SubnetMaskDepth",
            [(0x21, 4)] = "IP_GatewayAddr", [(0x21, 5)] = "IP_RemoteAddr", [(0x23, 1)] = "SSN", [(0x23, 2)] = "MLFB",
        };

        private byte[] Get(string name) => name switch
        {
            "DHCP" => new[] { (byte)(Dhcp ? 1 : 0) },
            "IP_Addr" => Ip.GetAddressBytes(),
            "SubnetMaskDepth" => new[] { (byte)MaskDepth },
            "IP_GatewayAddr" => Gateway.GetAddressBytes(),
            "IP_RemoteAddr" => LocatingManager.GetAddressBytes(),
            "SSN" => Encoding.ASCII.GetBytes($"RT{No:0000}"),
            "MLFB" => Encoding.ASCII.GetBytes("LOCATOR-001"),
            _ => null,
        };

        private void Set(string name, byte[] v)
        {
            switch (name)
            {
                case "DHCP": Dhcp = v[0] == 1; break;
                case "IP_Addr": Ip = new IPAddress(v); break;
                case "SubnetMaskDepth": MaskDepth = v[0]; break;
                case "IP_GatewayAddr": Gateway = new IPAddress(v); break;
                case "IP_RemoteAddr": LocatingManager = new IPAddress(v); break;
            }
            Console.WriteLine($"set {name} = {BitConverter.ToString(v)} -> {this}");
        }

        private static string Text(string s, int len) => s.PadRight(len).Substring(0, len);

        private byte[] IdBlock() => Encoding.ASCII.GetBytes("2" + Text("LOCATOR", 8) + "0001" + "REV001" + "2026-01-01" + "12:00:00" + "00001"
            + $"RT{No:0000}" + Text("01.02.03", 11) + "01.00.00.00" + Text("LOCATOR-001", 11)).Append((byte)0).ToArray();

        /// <summary>Answer to one SMGR service message, or null for none; reset is set for a soft reset.</summary>
        private byte[] Service(byte[] m, out bool reset)
        {
            reset = false;
            byte[] data;
            if (m.Length < 4) return null;
            if (m[1] == 0x01 || m[1] == 0x05)
                data = IdBlock();
            else if (m[1] == 0x02 && m.Length >= 14)
            {
                int apk = m[4], id = m[5] << 8 | m[6], offset = m[7] << 8 | m[8];
                Names.TryGetValue((apk == 0x22 ? 0x21 : apk, id), out var name);
                data = new byte[0];
                if (apk == 0x21 || apk == 0x23)
                    data = Get(name) ?? data;
                else if (apk == 0x22 && name != null)
                {
                    var value = Get(name);
                    for (int i = 0; i < 4 && offset + i < value.Length; i++)
                        value[offset + i] = m[9 + i];
                    Set(name, value);
                }
                else if (apk == 0x32)
                    reset = true;
            }
            else
                return null;
            var answer = new byte[] { m[0], m[1], 0 }.Concat(data).Append((byte)0).ToArray();
            answer[^1] = (byte)answer.Sum(b => b);
            return answer;
        }

        public static byte[] Frame(byte[] p) =>
            new byte[] { 0x7F }.Concat(p.SelectMany(b => b == 0x7F || b == 0x8F || b == 0x1B ? new[] { (byte)0x1B, (byte)(b ^ 0x20) } : new[] { b })).Append((byte)0x8F).ToArray();

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var frame = new List<byte>();
                bool inFrame = false, escape = false;
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    if (b == 0x7F) { inFrame = true; escape = false; frame.Clear(); continue; }
                    if (!inFrame) continue;
                    if (escape) { frame.Add((byte)(b ^ 0x20)); escape = false; continue; }
                    if (b == 0x1B) { escape = true; continue; }
                    if (b != 0x8F) { frame.Add((byte)b); continue; }
                    inFrame = false;
                    var f = frame.ToArray();
                    byte[] reply = null;
                    var reset = false;
                    if (f.Length == 1 && f[0] == 0x01)
                        reply = Mac;
                    else if (f.Length > 16 && (f[12] << 8 | f[13]) == 2)
                    {
                        var answer = Service(f[16..], out reset);
                        if (answer != null)
                            reply = Mac.Concat(f[0..6]).Concat(new byte[] { 0, 2, 0x0F, 0x00 }).Concat(answer).ToArray();
                    }
                    if (reply != null)
                        stream.Write(Frame(reply));
                    if (reset)
                    {
                        Console.WriteLine($"soft reset of device {No}");
                        Task.Run(() => { Thread.Sleep(200); Stop(); Start(); });
                        return;
                    }
                }
            }
        }

        public void Start()
        {
            try
            {
                _Udp = new UdpClient();
                _Udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _Udp.Client.Bind(new IPEndPoint(Ip, UdpPort));
                var udp = _Udp;
                Task.Run(() => Program.Loop(udp, this));
                foreach (var port in NoTcp ? new int[0] : new[] { (int)Port, ResetPort })
                {
                    var listener = new TcpListener(Ip, port);
                    listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    listener.Start();
                    _Listeners.Add(listener);
                    Task.Run(async () =>
                    {
                        while (true)
                        {
                            var client = await listener.AcceptTcpClientAsync();
                            _ = Task.Run(() => Serve(client));
                        }
                    });
                }
                Console.WriteLine("ready: " + this);
            }
            catch (Exception ex)
            {
                Stop();
                Console.WriteLine($"device {No} cannot listen on {Ip}: {ex.Message}");
            }
        }

        private void Stop()
        {
            _Udp?.Close();
            _Listeners.ForEach(l => l.Stop());
            _Listeners.Clear();
        }

        public void Send(byte[] data, IPEndPoint to)
        {
            try { _Udp?.Send(data, data.Length, to); }
            catch (Exception) { } // closed during a soft reset, or never bound
        }
    }

    internal static class Program
    {
        private static List<Device> _Devices;

        /// <summary>Answers the datagrams of one socket: the shared broadcast socket for all devices, else its device.</summary>
        public static async Task Loop(UdpClient udp, Device only)
        {
            try
            {
                while (true)
                {
                    var q = await udp.ReceiveAsync();
                    foreach (var d in only == null ? _Devices : new List<Device> { only })
                    {
                        var a = d.Answer(q.Buffer);
                        if (a != null)
                            d.Send(a, q.RemoteEndPoint);
                    }
                }
            }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
        }

        private static void Main(string[] args)
        {
            string Arg(string name, string fallback)
            {
                var i = Array.IndexOf(args, "--" + name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }

            var first = IPAddress.Parse(Arg("ip", "127.0.0.11")).GetAddressBytes();
            _Devices = Enumerable.Range(1, int.Parse(Arg("devices", "2"))).Select(n =>
            {
                var ip = (byte[])first.Clone();
                ip[3] += (byte)(n - 1);
                return new Device
                {
                    No = n, Ip = new IPAddress(ip), MaskDepth = int.Parse(Arg("depth", "8")),
                    Gateway = IPAddress.Parse(Arg("gateway", "127.0.0.254")), LocatingManager = IPAddress.Parse(Arg("lm", "127.0.0.1")),
                    Port = (ushort)(int.Parse(Arg("port", "10001")) + n - 1), Mac = new byte[] { 0x02, 0x52, 0x54, 0x4C, 0x53, (byte)n },
                    NoTcp = Arg("no-tcp", "") == n.ToString(),
                };
            }).ToList();

            var broadcast = new UdpClient();
            broadcast.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            broadcast.Client.Bind(new IPEndPoint(IPAddress.Any, 30718));
            _Devices.ForEach(d => d.Start());
            Loop(broadcast, null).Wait();
        }
    }
}
