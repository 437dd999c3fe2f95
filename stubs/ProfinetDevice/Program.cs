// PROFINET device stand-in for tests: a plain console program standing in for PROFINET field devices,
// not a device implementation. Run it as root inside the network namespace that netns.sh makes, on
// the device end of the veth pair:
//   ip netns exec pnidev dotnet ProfinetDevice.dll [--interface pnidev0] [--devices 2] [--ip 192.168.250.11]
//       [--mask 255.255.255.0] [--gateway 0.0.0.0] [--rcdp-devices 2] [--rcdp-ip 192.168.250.31]
// It simulates --devices devices, device n with MAC 02:50:4E:49:00:0n and the n-th address from --ip,
// and answers for each of them, from its state: DCP (Device.cs), ARP and ICMP echo for its address,
// and DCE/RPC on UDP 34964 (Rpc.cs). It also simulates --rcdp-devices RCDP devices (Rcdp.cs), device n
// with MAC 02:50:4E:49:01:0n and the n-th address from --rcdp-ip. Frames are sent only on the given interface.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using PacketDotNet;
using PacketDotNet.Utils;
using SharpPcap;
using SharpPcap.LibPcap;

namespace ProfinetDevice
{
    internal static class Program
    {
        private static List<Device> _Devices;
        private static List<RcdpDevice> _RcdpDevices;
        private static LibPcapLiveDevice _Nic;

        private static int Main(string[] args)
        {
            string Arg(string name, string fallback)
            {
                var i = Array.IndexOf(args, "--" + name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }

            var ifName = Arg("interface", "pnidev0");
            // Device n gets the n-th address from the first one.
            List<T> Devices<T>(string prefix, string firstIp, Func<int, IPAddress, IPAddress, IPAddress, T> device) =>
                Enumerable.Range(1, int.Parse(Arg(prefix + "devices", "2"))).Select(n =>
                {
                    var ip = IPAddress.Parse(Arg(prefix + "ip", firstIp)).GetAddressBytes();
                    ip[3] += (byte)(n - 1);
                    return device(n, new IPAddress(ip), IPAddress.Parse(Arg("mask", "255.255.255.0")),
                        IPAddress.Parse(Arg("gateway", "0.0.0.0")));
                }).ToList();
            _Devices = Devices("", "192.168.250.11", (n, ip, mask, gateway) => new Device(n, ip, mask, gateway));
            _RcdpDevices = Devices("rcdp-", "192.168.250.31", (n, ip, mask, gateway) => new RcdpDevice(n, ip, mask, gateway));

            _Nic = CaptureDeviceList.Instance.OfType<LibPcapLiveDevice>().FirstOrDefault(x => x.Name == ifName);
            if (_Nic == null)
            {
                Console.Error.WriteLine($"interface {ifName} not found");
                return 1;
            }
            _Nic.Open(DeviceModes.Promiscuous, 10);
            _Nic.Filter = "ether proto 0x8892 or arp or icmp or udp port 34964 or (vlan and ether proto 0x8892) or ether[14:2] == 0xaaaa";
            _Nic.OnPacketArrival += (s, e) => Receive(e.GetPacket().Data);
            _Nic.StartCapture();
            _Devices.ForEach(d => Console.WriteLine($"ready on {ifName}: {d}"));
            _RcdpDevices.ForEach(d => Console.WriteLine($"ready on {ifName}: {d}"));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static void Receive(byte[] f)
        {
            try
            {
                if (f.Length < 14) return;
                var dst = new PhysicalAddress(f[..6]);
                var src = new PhysicalAddress(f[6..12]);
                if (_Devices.Any(d => d.Mac.Equals(src)) || _RcdpDevices.Any(d => d.Mac.Equals(src))) return; // our own replies
                if (Buf.Be16(f, 12) <= 1500 && f[14] == 0xAA && f[15] == 0xAA) // IEEE 802.3 with LLC/SNAP: RCDP
                {
                    foreach (var answer in _RcdpDevices.Select(d => (d.Mac, llc: d.Rcdp(f, dst))).Where(x => x.llc != null))
                        Send(new Buf().Raw(src.GetAddressBytes()).Raw(answer.Mac.GetAddressBytes()).U16(answer.llc.Length).Raw(answer.llc).ToArray());
                    return;
                }
                int o = Buf.Be16(f, 12) == 0x8100 ? 16 : 12;
                if (Buf.Be16(f, o) == 0x8892 && f.Length >= o + 14)
                {
                    int frameId = Buf.Be16(f, o + 2);
                    foreach (var d in _Devices)
                    {
                        var dcp = d.Dcp(f, o + 4, dst);
                        if (dcp != null)
                            Send(new Buf().Raw(src.GetAddressBytes()).Raw(d.Mac.GetAddressBytes()).U16(0x8892)
                                .U16(frameId == 0xFEFE ? 0xFEFF : frameId).Raw(dcp).ToArray());
                    }
                    return;
                }
                var eth = new EthernetPacket(new ByteArraySegment(f));
                if (eth.PayloadPacket is ArpPacket arp && arp.Operation == ArpOperation.Request)
                {
                    var d = _Devices.FirstOrDefault(x => x.Ip.Equals(arp.TargetProtocolAddress));
                    if (d != null)
                        Send(new EthernetPacket(d.Mac, src, EthernetType.Arp)
                        {
                            PayloadPacket = new ArpPacket(ArpOperation.Response, arp.SenderHardwareAddress,
                                arp.SenderProtocolAddress, d.Mac, d.Ip)
                        }.Bytes);
                    return;
                }
                if (eth.PayloadPacket is not IPv4Packet ip) return;
                var dev = _Devices.FirstOrDefault(x => x.Mac.Equals(dst) && x.Ip.Equals(ip.DestinationAddress));
                if (dev == null) return;
                Packet payload = null;
                if (ip.PayloadPacket is IcmpV4Packet icmp && icmp.TypeCode == IcmpV4TypeCode.EchoRequest)
                {
                    var reply = new IcmpV4Packet(new ByteArraySegment(icmp.Bytes.ToArray())) { TypeCode = IcmpV4TypeCode.EchoReply };
                    reply.UpdateIcmpChecksum();
                    payload = reply;
                }
                else if (ip.PayloadPacket is UdpPacket udp && udp.DestinationPort == Rpc.Port)
                {
                    var answer = Rpc.Handle(dev, udp.PayloadData);
                    if (answer != null)
                        payload = new UdpPacket(Rpc.Port, udp.SourcePort) { PayloadData = answer };
                }
                if (payload == null) return;
                var outIp = new IPv4Packet(dev.Ip, ip.SourceAddress) { PayloadPacket = payload, TimeToLive = 64 };
                (payload as UdpPacket)?.UpdateUdpChecksum();
                outIp.UpdateIPChecksum();
                Send(new EthernetPacket(dev.Mac, src, EthernetType.IPv4) { PayloadPacket = outIp }.Bytes);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"frame ignored: {ex.Message}");
            }
        }

        private static void Send(byte[] frame) => _Nic.SendPacket(frame);
    }
}
