/*
 * Sends req-* jobs through ProgramHost and checks the pushes the recording client gets, or the
 * effect on this machine. The effects covered are host addresses and scan interfaces compared with
 * NetworkInterface, ping and connection checks on loopback, CSV export, firmware file parsing, and
 * cancelling a background IM read. Further checks are stopping the TFTP and HTTP servers, stopping
 * an ICMP scan, mapping scanned records back to devices, and refusing a set-ip-address. xUnit
 * builds one instance per test, so every test has its own container and temporary folder, and
 * Dispose removes both afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Common;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.HttpServer;
using Ixvalia.Pni.NetworkDiscovery;
using Ixvalia.Pni.Core.Entities;
using Ixvalia.Pni.TftpServer;
using MediatR;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixvalia.Pni.Tests.NetworkDiscovery
{
    /// <summary>
    /// The req-* jobs of 024 that end on this machine, each sent by its key through the program's container and
    /// IMediator (ProgramHost) with a recording client context.
    /// </summary>
    public class NetworkDiscoveryJobTests : IDisposable
    {
        /// <summary>
        /// A new host per test means its own container and singletons, built before the test body
        /// runs.
        /// </summary>
        private readonly ProgramHost _provider = new ProgramHost();
        private readonly string _dir = Directory.CreateTempSubdirectory("nd").FullName;

        /// <summary>
        /// Returns every push up to the first 300 ms with none; pushes after a longer gap are not
        /// seen by the test.
        /// </summary>
        private List<(JToken Data, bool HasStatus)> Send(string key, object data = null) => _provider.Send(key, data).Quiet(300);

        /// <summary>
        /// Reads the Code of the first message, and throws when the push has no Messages.
        /// </summary>
        private static string Code(JToken status) => (string)status["Messages"][0]["Code"];

        public void Dispose()
        {
            // The host is disposed before the pools are cleared, so no connection it holds is
            // still open.
            _provider.Dispose();
            // The BL tests replace the App DB file once per run; no pooled handle may keep the old one.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            // Deletes the folder and everything the test wrote in it.
            Directory.Delete(_dir, true);
        }

        private static string[] HostIpv4() => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .SelectMany(n => n.GetIPProperties().UnicastAddresses).Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
            .Select(a => $"{a.Address}/{a.PrefixLength}").ToArray();

        [Fact]
        public void HostAddressesAndScanInterfacesAreThoseOfThisMachine()
        {
            var addresses = Assert.Single(Send("req-get-all-available-ip-addresses")).Data;
            // Both lists are sorted before comparing, so the order does not matter but every
            // duplicate must match.
            Assert.Equal(HostIpv4().OrderBy(a => a), addresses["IpAddresses"].Select(a => (string)a).OrderBy(a => a));

            var interfaces = Assert.Single(Send("req-get-scan_interfaces")).Data["Value"];
            // The job's first interface is matched to the OS interface by ShortName; First throws
            // when none matches.
            var nic = NetworkInterface.GetAllNetworkInterfaces().First(n => n.Name == (string)interfaces[0]["ShortName"]);
            Assert.Equal(nic.GetPhysicalAddress().ToString(), (string)interfaces[0]["PhysicalAddress"]);
            // The interface's Name must contain its first IPv4 address.
            Assert.Contains(nic.GetIPProperties().UnicastAddresses.First(a => a.Address.AddressFamily == AddressFamily.InterNetwork).Address.ToString(),
                (string)interfaces[0]["Name"]);
        }

        [Fact]
        public void PingAndCheckConnectionReachLoopback()
        {
            var ping = Send("req-ping", new { ChangedDeviceList = new[] {
                new { IpAddress = "127.0.0.1", Gateway = "0.0.0.0", MacAddress = "02504E490001" }, new { IpAddress = "0.0.0.0", Gateway = "0.0.0.0", MacAddress = "02504E490002" } } });
            Assert.Equal(new[] { "Ping-Device-Success", "Ping-Device-Invalid" }, ping.Take(2).Select(p => Code(p.Data)));
            Assert.Equal("End", (string)ping[2].Data["Status"]);

            var status = Assert.Single(Send("req-check-connection", new { Devices = new[] {
                new { MacAddress = "02504E490001", IpConfiguration = new { IpAddress = "127.0.0.1" } } } })).Data;
            // The DeviceIdentifier, Status and Description are compared as one tuple, so the
            // assertion shows all three on failure.
            Assert.Equal(("02504E490001", (int)DeviceStatusType.Device, "Connected"),
                ((string)status["DeviceIdentifier"], (int)status["Status"], (string)status["Description"]));
        }

        [Fact]
        public void ExportViewWritesTheActiveColumnsOfEachDevice()
        {
            var file = Path.Combine(_dir, "view.csv");
            Send("req-export-view", new
            {
                FilePath = file,
                ActiveColumns = new System.Collections.Generic.Dictionary<string, string>
                    { ["Status"] = "Status", ["IpAddress"] = "IP address", ["Unknown"] = "Other", ["NameOfStation"] = "Name" },
                ChangedDeviceList = new[] { new { IpAddress = "10.0.0.5", Gateway = "0.0.0.0", MacAddress = "02504E490005", NameOfStation = "plc-1" },
                    new { IpAddress = "10.0.0.6", Gateway = "0.0.0.0", MacAddress = "02504E490006", NameOfStation = "plc-2" } }
            });
            Assert.Equal(new[] { "IP address,Other,Name", "10.0.0.5,,plc-1", "10.0.0.6,,plc-2" }, File.ReadAllLines(file));
            // A folder that is not there fails to the caller.
            Assert.Throws<DirectoryNotFoundException>(() => Send("req-export-view", new
            {
                FilePath = Path.Combine(_dir, "missing", "view.csv"),
                ActiveColumns = new System.Collections.Generic.Dictionary<string, string> { ["IpAddress"] = "IP address" },
                ChangedDeviceList = new[] { new { IpAddress = "10.0.0.5", Gateway = "0.0.0.0", MacAddress = "02504E490005" } }
            }));
        }

        [Fact]
        public void ParseFirmwareFileReportsSuccessAndFailure()
        {
            var fwl = Path.Combine(_dir, "b.fwl");
            // Both files start with the same four bytes, and the second is only eight bytes long;
            // the job's Description tells the two results apart.
            File.WriteAllBytes(fwl, new byte[] { 1, 0, 0x2C, 0x01, 21 }.Concat(System.Text.Encoding.ASCII.GetBytes("SIMATIC-NET FW-Loader"))
                .Concat(new byte[] { 1, 9, 0, 0, 0, 0, 0, 18 }).Concat(System.Text.Encoding.ASCII.GetBytes("6GK5204-2BB10-2AA3")).ToArray());
            var bad = Path.Combine(_dir, "bad.fwl");
            File.WriteAllBytes(bad, new byte[] { 1, 0, 0x2C, 0x01, 3, 65, 66, 67 });
            // Each parse must give exactly one push, and its Description is returned.
            string Parse(string path) => (string)Assert.Single(Send("req-parse-firmware-file", new
                { FirmwareFilePath = path, DeviceOperatingSystem = DeviceOperatingSystem.SCALANCE, RowId = 7 })).Data["Description"];
            Assert.Equal("ParseSuccess", Parse(fwl));
            Assert.Equal("ParseFail", Parse(bad));
        }

        [Fact]
        public void CancelBackgroundOperationsCancelsTheRunningImRead()
        {
            // A background IM read registered with the request handlers manager, as req-read-im-data registers it.
            var imRead = (ReadImDataRequestHandler)_provider.Get<IRequestHandler<ReadImDataRequest, Unit>>();
            ((IRequestHandler<ReadImDataRequest, Unit>)imRead).Handle(new ReadImDataRequest { ClientContext = new ProgramHost.Client(),
                Data = new TransferData { Value = "{\"ProcessingType\":2,\"ScannedDeviceList\":[]}" } }, default);
            // Handle registers the read. The later check holds only if Get and the mediator share
            // this handler instance.
            Assert.False(imRead.IsCancelled);
            Send("req-cancel-background-operations");
            Assert.True(imRead.IsCancelled);
        }

        [Fact]
        public void CloseInternalServerStopsTheFileServersAndCancelsTheJob()
        {
            var tftp = _provider.Get<IListenServer>();
            var http = _provider.Get<IRunServer>();
            int port;
            // Binding port 0 gets a free UDP port from the OS; it is released again before the
            // TFTP server takes it.
            using (var probe = new UdpClient(0)) port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            Assert.True(TftpServerUtility.ConfigureInternalServer(tftp, "127.0.0.1", _dir, port));
            // HTTP also binds to port 0 on loopback, serving the same folder.
            http.SetServerConfigurations(IPAddress.Loopback, 0, _dir);
            http.Start();
            // Set here so the test can see the close request reset it to an empty string.
            TftpServerUtility.JobIdentifier = "file-job";
            Assert.True(tftp.ServerStatus && http.ServerStatus);

            Send("req-close-internal-server");
            Assert.False(tftp.ServerStatus || http.ServerStatus);
            Assert.Equal(string.Empty, TftpServerUtility.JobIdentifier);
        }

        [Fact]
        public void StopNodeScanEndsTheRunningIcmpScan()
        {
            var found = new ConcurrentBag<IDiscoveryDevice>();
            var started = new TaskCompletionSource();
            // Every found device is kept; TrySetResult allows IcmpScanStarted to be reported more
            // than once.
            var result = ScanResultDelegate.GetInstance((s, d, c, t) => { if (d != null) found.Add(d); },
                (s, d, t) => { if (s == ScanStatus.IcmpScanStarted) started.TrySetResult(); });
            var discovery = _provider.Get<INetworkDiscovery>();
            // The interfaces are listed before StartScan is called.
            discovery.GetScanInterfaces();
            var scan = Task.Run(() => discovery.StartScan("stop", null,
                new ScanProfile(new ScanParameters(IxvaliaProtocolType.Icmp, new IcmpScanParameters(1000, 1, "127.0.0.1-127.15.255.255"))), result));
            Assert.True(started.Task.Wait(TimeSpan.FromSeconds(30)));
            // Lets the scan run for 200 ms after it has started before the stop request.
            Task.Delay(200).Wait();

            Send("req-stop-nodescan");
            Assert.True(scan.Wait(TimeSpan.FromSeconds(20)));
            // Fewer finds than addresses in the range shows the scan ended before covering all of
            // it.
            Assert.True(found.Count < (1 << 20) - 1);
        }

        [Fact]
        public void ScannedRecordsCarryTheProtocolNameAndMapBackToTheirDevice()
        {
            var mac = PhysicalAddress.Parse("02-50-4E-49-00-07");
            var ip = IPAddress.Parse("10.0.0.7");
            var dcp = new DcpDevice("stand-in", "pni-dev-7", ip, IPAddress.Parse("255.255.255.0"), IPAddress.Any, mac).GetModel();
            var rtls = new RtlsDevice(IxvaliaProtocolType.Rtls, mac, ip, IPAddress.Parse("255.255.255.0"), IPAddress.Any, ip, "1.0",
                "S1", "6GT2", "RTLS", 10001).GetModel();
            // Each model names its protocol as "Dcp" or "Rtls", and GetDiscoveryDevice maps it
            // back to the matching device type.
            Assert.Equal(("Dcp", "Rtls"), (dcp.ScanProtocol, rtls.ScanProtocol));
            Assert.IsAssignableFrom<IDcpDevice>(dcp.GetDiscoveryDevice());
            Assert.IsType<RtlsDevice>(rtls.GetDiscoveryDevice());
        }

        [Fact]
        public void DeviceJobsStopAtAMissingInterfaceOrInvalidParameters()
        {
            var settings = _provider.Get<IAppSettingManagement>();
            var before = new PniAppSetting();
            // Keeps the admin settings so the finally block can put them back.
            settings.GetAppSettings("admin", ref before);
            var persistence = _provider.Get<IProjectPersistence>();
            // With the admin AppSetting rows deleted and saved, no scan interface is selected.
            persistence.Delete<AppSetting>(s => s.UserName == "admin");
            persistence.SaveChanges();
            try
            {
                var device = new { ScanProtocol = "Dcp", MacAddress = "02504E490001", IpAddress = "0.0.0.0", SubnetMask = "255.255.255.0", Gateway = "0.0.0.0" };
                // With no interface, the job answers with exactly one push, coded
                // DeviceScan-NoInterfaceSelected.
                Assert.Equal("DeviceScan-NoInterfaceSelected", Code(Assert.Single(Send("req-set-ip-address", device)).Data));

                var mac = _provider.Get<INetworkDiscovery>().GetScanInterfaces().First().PhysicalAddress.ToString();
                settings.SaveAppSettings(new PniAppSetting { SelectedScanInterface = new PniScanInterface { PhysicalAddress = mac }, IsDcp = true }, "admin");
                Assert.Equal("IpParametersInvalid", Code(Assert.Single(Send("req-set-ip-address", device)).Data));
            }
            finally
            {
                // Only settings that had an interface are restored; otherwise the one saved in
                // this test stays.
                if (before.SelectedScanInterface != null)
                    settings.SaveAppSettings(before, "admin");
            }
        }
    }
}
