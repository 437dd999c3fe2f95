/*
 * Tests drive NetworkDiscovery's DCP set and scan paths against a fake IScanInterface that builds
 * each frame and queues it instead of sending it. The set test checks the single frame's
 * addresses, header bytes and block. The scan test has the fake answer the first Identify frame by
 * writing a one-frame capture file, which the capture device plays back so discovery reports the
 * device; the same file is then parsed again through CapturePacketReader. HostMac and DeviceMac
 * are shared by both tests and the fake, so frame addresses and replies line up.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Ixvalia.Pni.Discovery;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Common;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Logger;
using Serilog;
using SharpPcap;
using SharpPcap.LibPcap;
using Xunit;
using DhcpSelectedOption = Ixvalia.Pni.Core.Interfaces.DhcpSelectedOption;

namespace Ixvalia.Pni.Tests.Discovery
{
    /// <summary>
    /// The DCP jobs through NetworkDiscovery, as the request handlers call it, on a scan interface
    /// that records the frames sent and plays a capture file back as the device's answers.
    /// </summary>
    public class DcpJobTests
    {
        /// <summary>
        /// The fake interface reports this as its own address, so it is the source MAC of every
        /// sent frame and the destination of the scripted reply.
        /// </summary>
        private static readonly PhysicalAddress HostMac = PhysicalAddress.Parse("02-50-4E-49-FF-01");
        /// <summary>
        /// Destination of the set frames and source of the scripted reply; the scan test expects
        /// the found device to carry it.
        /// </summary>
        private static readonly PhysicalAddress DeviceMac = PhysicalAddress.Parse("02-50-4E-49-00-01");

        private static Ixvalia.Pni.Discovery.NetworkDiscovery NewDiscovery() =>
            new Ixvalia.Pni.Discovery.NetworkDiscovery(null, null, new LoggerService(new LoggerConfiguration().CreateLogger()));

        private static DcpDevice Device(DhcpSelectedOption dhcp = DhcpSelectedOption.None) =>
            new DcpDevice("stand-in", "pni-dev-1", IPAddress.Parse("192.168.250.21"), IPAddress.Parse("255.255.255.0"),
                IPAddress.Parse("192.168.250.1"), DeviceMac, dhcp, null, null, string.Empty, 0x0101, 0x0FFE);

        /// <summary>
        /// Each row pairs a sub-command with the hex of the one block expected after the request
        /// header.
        /// </summary>
        [Theory]
        [InlineData(nameof(DcpControlSubCommand.ControlIp), "0102000E0001C0A8FA15FFFFFF00C0A8FA01")]
        [InlineData(nameof(DcpControlSubCommand.ControlName), "0202000B0001706E692D6465762D3100")]
        [InlineData(nameof(DcpControlSubCommand.ControlDcp), "033D000600013D010100")]
        [InlineData(nameof(DcpControlSubCommand.ActivateFlashing), "0503000400000100")]
        [InlineData(nameof(DcpControlSubCommand.ResetToFactoryParameters), "050500020000")]
        public void DcpSetJobSendsOneSetBlockToTheDevice(string subCommand, string block)
        {
            // With no capture file the constructor takes the first LibPcapLiveDevice, so a live
            // pcap device must exist; SendPacket then only records frames.
            var scanInterface = new RecordingScanInterface(null);
            var discovery = NewDiscovery();
            var device = Device(DhcpSelectedOption.Mac);
            var sub = Enum.Parse<DcpControlSubCommand>(subCommand);
            // The parameters must pass validation for ResetFactorySettings before the operation is
            // started.
            Assert.True(discovery.ValidateDcpSetParameters(device, DcpControlCommand.ResetFactorySettings, sub));
            // The call is not awaited; WaitForFrame polls up to 100 times at 100 ms, about 10 s,
            // for the frame.
            discovery.DoDcpOperationAsync(scanInterface, DcpControlCommand.ResetFactorySettings, sub, null, device);
            var frame = scanInterface.WaitForFrame();
            // Deactivating runs only after the frame has been taken, so its frame does not affect
            // the single-frame check.
            if (sub == DcpControlSubCommand.ActivateFlashing)
                discovery.DoDcpOperationAsync(scanInterface, DcpControlCommand.PnDcp_Ctrl_Blink_LED, DcpControlSubCommand.DeactivateFlashing, null, device);

            // Ethernet to the device, priority-only VLAN tag, FrameID FEFD, Set request, one block.
            Assert.Equal(DeviceMac.GetAddressBytes().Concat(HostMac.GetAddressBytes()).ToArray(), frame[..12]);
            Assert.Equal("810000008892FEFD0400", Convert.ToHexString(frame[12..22]));
            // From byte 26 the frame holds two zero bytes, the block length as four hex digits,
            // then the block. For ControlIp the block has 36 hex digits, 18 bytes, so the expected
            // text starts "00000012".
            Assert.Equal("0000" + (block.Length / 2).ToString("X4") + block, Convert.ToHexString(frame[26..]));
        }

        [Fact]
        public void ScanSendsIdentifyAllReportsTheAnsweringDeviceAndEnds()
        {
            // SendPacket overwrites this file with the scripted reply.
            var capture = Path.GetTempFileName();
            var scanInterface = new RecordingScanInterface(capture);
            var discovery = NewDiscovery();
            Assert.True(discovery.IsPcapInstalled());
            var devices = new ConcurrentQueue<IDiscoveryDevice>();
            var statuses = new ConcurrentQueue<ScanStatus>();
            // Only non-null devices are queued; statuses are kept in arrival order.
            var result = new ResultDelegate((s, d, c, t) => { if (d != null) devices.Enqueue(d); }, (s, d, t) => statuses.Enqueue(s));

            // The scan returns once the capture has been idle for 3 s and the layer-2 end was seen.
            Assert.True(Task.Run(() => discovery.StartScan("scan", scanInterface,
                new ScanProfile(new ScanParameters(IxvaliaProtocolType.Dcp, new IcmpScanParameters(100, 1, null))), result))
                .Wait(TimeSpan.FromSeconds(30)));

            // The Identify request is the first frame; bytes 22 to 26 are its Xid, which the reply
            // copies.
            var identify = scanInterface.Frames.First();
            Assert.Equal("010ECF000000", Convert.ToHexString(identify[..6]));
            Assert.Equal("810000008892FEFE0500", Convert.ToHexString(identify[12..22]));
            Assert.Equal("00010004FFFF0000", Convert.ToHexString(identify[26..]));
            var found = Assert.Single(devices.OfType<IDcpDevice>());
            Assert.Equal(DeviceMac, found.MacAddress);
            Assert.Equal(IPAddress.Parse("192.168.250.11"), found.IpAddress);
            Assert.Equal(IPAddress.Parse("255.255.255.0"), found.SubnetMask);
            Assert.Equal("pni-standin-1", found.NameOfStation);
            Assert.Equal(new[] { ScanStatus.DcpScanStarted, ScanStatus.ScanCompleted }, statuses.ToArray());
            // The same reply read from a saved capture gives the same device.
            CapturePacketReader.ReadPacket(new RawCapture(PacketDotNet.LinkLayers.Ethernet, new PosixTimeval(), File.ReadAllBytes(capture)[40..]), result);
            // The [40..] slice skips the 24-byte pcap file header and 16-byte record header,
            // leaving the reply frame; reading it queues a second device, which must match the
            // first.
            Assert.Equal((found.NameOfStation, found.IpAddress), devices.OfType<IDcpDevice>().Skip(1).Select(d => (d.NameOfStation, d.IpAddress)).Single());
        }

        /// <summary>
        /// Implements IScanResultDelegate through its two delegate properties.
        /// </summary>
        private record ResultDelegate(Action<OverallStatus, IDiscoveryDevice, string, string> ScanResult,
            Action<ScanStatus, string, string> ScanStatus) : IScanResultDelegate;

        /// <summary>
        /// Records the frames sent. When a capture file is given, the first Identify request is
        /// answered by writing a device's Identify response (with the request's Xid) to the file
        /// and playing it back through the capture device the packet manager listens on.
        /// </summary>
        private class RecordingScanInterface : IScanInterface
        {
            private readonly string _Capture;

            public RecordingScanInterface(string capture)
            {
                _Capture = capture;
                // A capture path makes replies come from the file; without one a live device is
                // used.
                CaptureDevice = capture == null ? CaptureDeviceList.Instance.OfType<LibPcapLiveDevice>().First() : new CaptureFileReaderDevice(capture);
            }

            public ConcurrentQueue<byte[]> Frames { get; } = new ConcurrentQueue<byte[]>();
            public ICaptureDevice CaptureDevice { get; }
            public bool IsInitialized => true;
            public PhysicalAddress PhysicalAddress => HostMac;
            public IPAddress IpAddress => IPAddress.Parse("192.168.250.1");
            public IPAddress SubnetMask => IPAddress.Parse("255.255.255.0");
            public UnicastIPAddressInformationCollection UnicastIpAddressCollection => null;
            public IPAddress GatewayIpAddress => IPAddress.Any;
            public string DisplayName => "recording";
            public bool IsActive => true;
            public void NormalOpen(int timeout = 100) { }
            public void SetFilter(string filter) { }
            public bool PromiscuousOpen(int timeout = 100) => true;
            public void Close() { }
            public void StartCapture() { }
            public void StopCapture() { }

            public void SendPacket(IPacketBuilder packetBuilder)
            {
                var frame = packetBuilder.BuildPacket();
                Frames.Enqueue(frame);
                // Only the first frame gets a reply, and only when a capture path was given.
                if (_Capture == null || Frames.Count > 1)
                    return;
                // Identify response: Xid of the request; NameOfStation, IP (set manually), DeviceID.
                var response = Convert.FromHexString("02504E49FF0102504E4900018892FEFF0501" + Convert.ToHexString(frame[22..26]) +
                    "00000024" + "0202000F0000706E692D7374616E64696E2D3100" + "0102000E0001C0A8FA0BFFFFFF0000000000" +
                    "02030006000000FE0101");
                // 40 bytes come before the frame: the pcap file header and one record header.
                var file = new byte[40 + response.Length];
                // Pcap file header in machine byte order: magic, version 2.4, snapshot length
                // 65535 and link type 1 for Ethernet; the record timestamps at 24 to 31 stay zero.
                BitConverter.GetBytes(0xA1B2C3D4).CopyTo(file, 0);
                BitConverter.GetBytes((ushort)2).CopyTo(file, 4);
                BitConverter.GetBytes((ushort)4).CopyTo(file, 6);
                BitConverter.GetBytes(65535).CopyTo(file, 16);
                BitConverter.GetBytes(1).CopyTo(file, 20);
                // The record's captured and original lengths are both the frame length.
                BitConverter.GetBytes(response.Length).CopyTo(file, 32);
                BitConverter.GetBytes(response.Length).CopyTo(file, 36);
                response.CopyTo(file, 40);
                File.WriteAllBytes(_Capture, file);
                // The device is opened only after the file is written, so playback sees the reply.
                CaptureDevice.Open();
                CaptureDevice.StartCapture();
            }

            public byte[] WaitForFrame()
            {
                for (var i = 0; i < 100 && Frames.IsEmpty; i++)
                    Thread.Sleep(100);
                // Fails if no frame or more than one frame was sent.
                return Assert.Single(Frames);
            }
        }
    }
}
