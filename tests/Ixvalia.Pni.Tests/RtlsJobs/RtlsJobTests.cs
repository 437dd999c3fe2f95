using System;
using System.Linq;
using System.Threading;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixvalia.Pni.Tests.RtlsJobs
{
    /// <summary>
    /// The RTLS jobs sent as the program routes them, against the RTLS device stand-in of the test network
    /// (stubs/testnet.sh up: devices 192.168.250.101-103 behind pni0; device 3 refuses TCP). Each job leaves the
    /// devices as it found them.
    /// </summary>
    public class RtlsJobTests
    {
        private const string Host = "02504E49FF01", Device1 = "0252544C5301", Device2 = "0252544C5302", Device3 = "0252544C5303";

        private static ProgramHost ScanningHost()
        {
            var host = ProgramHost.Scanning;
            host.Send("pnikey-save-app-settings", new { SelectedScanInterface = new { PhysicalAddress = Host }, IsRtls = true });
            // As the client does at its start: list the interfaces (their set-up finishes in the background).
            host.Send("req-get-scan_interfaces");
            SpinWait.SpinUntil(() => host.Get<INetworkDiscovery>().GetScanInterfaces()?.Any(i => i.IsInitialized && i.PhysicalAddress.ToString() == Host) == true, 10000);
            return host;
        }

        /// <summary>The RTLS devices of one scan; scanned again while a device is in its soft reset (3 devices answer).</summary>
        private static JToken[] Scan(ProgramHost host)
        {
            JToken[] devices = null;
            for (var i = 0; i < 5 && devices?.Length != 3; i++)
            {
                var client = host.Send("req-nodescan");
                client.WaitFor(p => (string)p["Status"] == "ScanCompleted", 30);
                devices = client.Received.Select(r => r.Data).Where(d => (string)d["ScanProtocol"] == "Rtls").ToArray();
            }
            return devices;
        }

        /// <summary>Scans until the device shows the value (a soft reset follows the set), and returns it.</summary>
        private static JToken ScanUntil(ProgramHost host, string mac, string name, JToken value)
        {
            JToken device = null;
            for (var i = 0; i < 6 && !JToken.DeepEquals(device?[name], value); i++)
                device = Scan(host).FirstOrDefault(d => (string)d["MacAddress"] == mac);
            Assert.Equal(value, device?[name]);
            return device;
        }

        /// <summary>Sends the changed device record; returns the statuses and the device summary the client gets.</summary>
        private static (OverallStatus[] Statuses, JToken Summary) Configure(ProgramHost host, string key, JToken device, string name, JToken value, int seconds = 20)
        {
            device[name] = value;
            var client = host.Send(key, device.ToString());
            var summary = client.WaitFor(p => p["ScanProtocol"] != null, seconds);
            return (client.Received.Where(p => p.Data["Status"] != null).Select(p => Enum.Parse<OverallStatus>((string)p.Data["Status"])).ToArray(), summary);
        }

        [Fact]
        public void NodeScanListsTheRtlsDevicesAndEnds()
        {
            var host = ScanningHost();
            var devices = Scan(host).OrderBy(d => (string)d["MacAddress"]).ToArray();
            Assert.Equal(new[] { Device1, Device2, Device3 }, devices.Select(d => (string)d["MacAddress"]));
            var third = devices[2];
            Assert.Equal(("192.168.250.103", "255.255.255.0", "192.168.250.1", 10003, "06 : 12", false),
                ((string)third["IpAddress"], (string)third["SubnetMask"], (string)third["Gateway"], (int)third["OwnPort"], (string)third["OSVersion"], (bool)third["IsDhcpEnabled"]));
            Assert.Equal(10002, (int)devices[1]["OwnPort"]);
        }

        [Fact]
        public void SetIpAddressMovesTheDeviceAndReportsIt()
        {
            var host = ScanningHost();
            var device = Scan(host).Single(d => (string)d["MacAddress"] == Device1);
            var set = Configure(host, "req-set-ip-address", device, "IpAddress", "192.168.250.110");
            Assert.Equal(new[] { OverallStatus.IpSuccess }, set.Statuses);
            Assert.Equal("192.168.250.110", (string)set.Summary["IpAddress"]);
            device = ScanUntil(host, Device1, "IpAddress", "192.168.250.110");

            Assert.Equal(new[] { OverallStatus.IpSuccess }, Configure(host, "req-set-ip-address", device, "IpAddress", "192.168.250.101").Statuses);
            ScanUntil(host, Device1, "IpAddress", "192.168.250.101");
        }

        [Fact]
        public void SetDhcpClientSwitchesDhcpOnAndOff()
        {
            var host = ScanningHost();
            var device = Scan(host).Single(d => (string)d["MacAddress"] == Device2);
            // Switched on by a program that has not scanned (left undisposed: that would stop the process-wide IO layer).
            Assert.Equal(new[] { OverallStatus.DchpSuccess }, Configure(new ProgramHost(), "req-set-dhcp-client", device, "IsDhcpEnabled", true, 40).Statuses);
            device = ScanUntil(host, Device2, "IsDhcpEnabled", true);
            Assert.Equal("192.168.250.102", (string)device["IpAddress"]);

            Assert.Equal(new[] { OverallStatus.DchpSuccess }, Configure(host, "req-set-dhcp-client", device, "IsDhcpEnabled", false).Statuses);
            ScanUntil(host, Device2, "IsDhcpEnabled", false);
        }

        [Fact]
        public void ADeviceThatIsNotThereOrRefusesTcpFails()
        {
            var host = ScanningHost();
            var devices = Scan(host);
            // A record of a device no longer at its address: the reachability check fails.
            var gone = devices.Single(d => (string)d["MacAddress"] == Device2).DeepClone();
            gone["MacAddress"] = "0252544C530F";
            gone["IpAddress"] = "192.168.250.90";
            Assert.Equal(new[] { OverallStatus.DchpFail }, Configure(host, "req-set-dhcp-client", gone, "IsDhcpEnabled", true).Statuses);

            var refusing = devices.Single(d => (string)d["MacAddress"] == Device3);
            Assert.Equal(new[] { OverallStatus.IpFail }, Configure(host, "req-set-ip-address", refusing, "IpAddress", "192.168.250.111", 60).Statuses);
            Assert.Equal("192.168.250.103", (string)ScanUntil(host, Device3, "IpAddress", "192.168.250.103")["IpAddress"]);
        }
    }
}
