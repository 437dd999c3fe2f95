/*
 * Exercises three RTLS paths. Discovery runs against a UDP responder on port 30718 that answers
 * two kinds of query. A Set-IP service message is built from a dataset and wrapped in a PMGR
 * frame. An ID-block reply is parsed through Framing, PMGR and SMGR. The discovery test gathers
 * actor messages from an Akka inbox until AllDone arrives, then checks the one device that
 * answered from 127.0.0.1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using Ixvalia.Pni.Logger;
using Siemens.Rtls.Configuration.DevicePropteries;
using Siemens.Rtls.Configuration.Protocols;
using Siemens.Rtls.Discovery;
using Siemens.Rtls.Interfaces;
using Xunit;

namespace Ixvalia.Pni.Tests.Rtls
{
    public class RtlsProtocolTests
    {
        [Fact]
        public void DiscoveryMergesSetupRecordAndFirmwareReplyIntoOneDevice()
        {
            // The setup record holds the device IP at offset 0, the gateway at 12 and the locating
            // manager at 24. Bytes 20-21 read little-endian as 0x2710, the expected own port
            // 10000. Byte 6 is the only other byte set.
            var record = new byte[120];
            new byte[] { 127, 0, 0, 1 }.CopyTo(record, 0);
            record[6] = 8;
            new byte[] { 127, 0, 0, 254 }.CopyTo(record, 12);
            record[20] = 0x10; record[21] = 0x27;
            new byte[] { 127, 0, 0, 2 }.CopyTo(record, 24);
            // Bytes 2 and 3 yield the expected "06 : 12", and bytes 20-25 the MAC 0A0000ABCDEF.
            var firmware = new byte[26];
            firmware[2] = 0x06; firmware[3] = 0x12;
            new byte[] { 0x0A, 0, 0, 0xAB, 0xCD, 0xEF }.CopyTo(firmware, 20);

            using var responder = new UdpClient();
            // ReuseAddress is set before Bind so this socket can share port 30718 with another
            // responder on the same host.
            responder.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            responder.Client.Bind(new IPEndPoint(IPAddress.Any, 30718));
            var cancel = new CancellationTokenSource();
            // A thread of its own answers within the discovery's short reply window even when the thread pool is busy.
            new Thread(() =>
            {
                try
                {
                    while (!cancel.IsCancellationRequested)
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        var query = responder.Receive(ref from);
                        // A datagram shorter than an opcode is not a query to this responder.
                        if (query.Length < 4) continue;
                        // A query whose fourth byte is 0xF8 gets opcode 0xF9 and the setup record.
                        // Any other query of at least four bytes gets 0xF7 and the firmware bytes,
                        // so one discovery run receives both replies.
                        var answer = query[3] == 0xF8 ? new byte[] { 0, 0, 0, 0xF9 }.Concat(record) : new byte[] { 0, 0, 0, 0xF7 }.Concat(firmware);
                        responder.Send(answer.ToArray(), answer.Count(), from);
                    }
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    // The responder is closed when the test ends.
                }
            }) { IsBackground = true }.Start();

            // Discovery gets only the IPv4 unicast addresses of the first loopback interface;
            // First throws if the host has none.
            var loopback = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                .GetIPProperties().UnicastAddresses.Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).ToList();
            using var system = Akka.Actor.ActorSystem.Create("rtlsDiscoveryTest");
            var inbox = Inbox.Create(system);
            var discovery = new RtlsDiscovery();
            discovery.Initialize(inbox.Receiver, system, new LoggerService(new Serilog.LoggerConfiguration().CreateLogger()));
            discovery.DiscoverDevices(loopback, "op1");

            // Other responders on loopback (the device stand-in) may answer too; this one answers from 127.0.0.1.
            var replies = new List<object>();
            // Each Receive waits up to 5 seconds and throws on timeout, so the test fails rather
            // than hangs if AllDone never comes.
            do replies.Add(inbox.Receive(TimeSpan.FromSeconds(5)));
            while (!RtlsDiscoveryState.AllDone.Equals(replies.Last()));
            // Cancel only stops the loop after its next datagram. A Receive still blocked ends
            // when the using disposes the socket at method end, and the catch absorbs that.
            cancel.Cancel();
            var device = replies.OfType<IRtlsDevice>().Single(d => d.DeviceIpAddress.Equals(IPAddress.Loopback));
            Assert.Equal(IPAddress.Parse("127.0.0.1"), device.DeviceIpAddress);
            Assert.Equal(IPAddress.Parse("255.255.255.0"), device.SubnetMask);
            Assert.Equal(IPAddress.Parse("127.0.0.254"), device.GatewayIpAddress);
            Assert.Equal(IPAddress.Parse("127.0.0.2"), device.LocatingManagerIpAddress);
            Assert.Equal(10000, device.OwnPort);
            Assert.Equal("06 : 12", device.FirmwareVersion);
            Assert.Equal(PhysicalAddress.Parse("0A0000ABCDEF"), device.MacAddress);
            Assert.False(device.IsDhcpEnabled);
        }

        [Fact]
        public void SetIpBuildsFramedServiceMessageFromTheDataset()
        {
            var dataset = new Dataset("LOCATOR_0001_01000000.awt");
            var command = dataset.GetParamaterByVarName("IP_Addr").SetValueCommands(new byte[] { 192, 168, 0, 10 }).Single();
            var smgr = new SMGR(command, 7);
            // The expected frame holds the MAC, port 00 02, flags 0D 00, sequence 7 and the
            // address C0 A8 00 0A. The MAC's 0x7F byte does not appear as such; 1B 5F sits where
            // it would be.
            var frame = new PMGR(smgr.Data, new byte[] { 0x0A, 0x00, 0x7F, 0x01, 0x02, 0x03 }, port: 2, flags: 0x0D00).FramedData;

            Assert.Equal(new byte[] { 0x7F, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x0A, 0x00, 0x1B, 0x5F, 0x01, 0x02, 0x03, 0x00, 0x02, 0x0D, 0x00,
                0x07, 0x02, 0xFF, 0x0F, 0x22, 0x00, 0x02, 0x00, 0x00, 0xC0, 0xA8, 0x00, 0x0A, 0xAD, 0x8F }, frame);
        }

        [Fact]
        public void IdBlockReplyIsParsedAndNamesTheDataset()
        {
            var idBlock = ("2LOCATOR 0001REV001" + "2026-01-01" + "12:00:00" + "00001" + "123456" + "01.02.03   " + "01.00.00.00" + "LOCATOR-001").Select(c => (byte)c).Append((byte)0x01).ToArray();
            var smgr = new byte[] { 0x00, 0x81, 0xFF }.Concat(idBlock).Append((byte)0).ToArray();
            var header = new byte[] { 1, 2, 3, 4, 5, 6, 0x11, 0x11, 0x11, 0x11, 0x11, 0x11, 0x00, 0x02, 0x0F, 0x00 };
            // Framing and then unframing the bytes gives the payload as it would arrive; Unframe
            // reports whether it succeeded.
            Assert.True(Framing.Unframe(Framing.Frame(header.Concat(smgr).ToArray()), out var payload));

            var pmgr = new PMGR.ParsedData(payload);
            var parsed = new SMGR.ParsedData(pmgr.Payload).IDBlock;

            // Port 2 matches bytes 12-13 of the header, 00 02.
            Assert.Equal(2, pmgr.Port);
            Assert.Equal(2, parsed.Version);
            Assert.Equal("123456", parsed.SerialNumber);
            Assert.Equal("LOCATOR-001", parsed.ArticleNumber);
            Assert.True(parsed.Secure);
            // The file name taken from the ID block must open a dataset that defines
            // SubnetMaskDepth.
            Assert.NotNull(new Dataset(parsed.AWTFileName).GetParamaterByVarName("SubnetMaskDepth"));
        }
    }
}
