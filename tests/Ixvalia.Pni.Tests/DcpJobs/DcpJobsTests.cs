/*
 * Drives the DCP, ICMP and I&M jobs through the shared scanning host against the devices on the
 * test network and reads each reply as a JSON push. Before each test, the constructor saves app
 * settings for interface pni0 and waits for the scan interfaces. Scan and Set are also used by
 * other test classes: Scan finds the devices by MAC, and Set sends a device with some fields
 * changed and returns the reply code. The host and the devices persist across tests, so tests that
 * rename, readdress or reset devices put the original values back and check them with a final
 * scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixvalia.Pni.Tests.DcpJobs
{
    /// <summary>
    /// The DCP and I&amp;M jobs sent as the program routes them (ProgramHost) to the PROFINET device stand-in on the
    /// test network (stubs/testnet.sh up: devices 02504E490001/2 behind pni0). Each test sets back what it changes.
    /// </summary>
    public class DcpJobsTests
    {
        /// <summary>
        /// The physical address of interface pni0, as the scan interface list reports it.
        /// </summary>
        private const string Pni0 = "02504E49FF01";
        /// <summary>
        /// The devices Scan returns by default, in sorted order, so they compare directly with
        /// sorted key lists.
        /// </summary>
        private static readonly string[] Macs = { "02504E490001", "02504E490002" };
        /// <summary>
        /// One host shared across tests and test classes; it is not disposed here.
        /// </summary>
        private static readonly ProgramHost _Host = ProgramHost.Scanning;

        public DcpJobsTests()
        {
            // Resets what a test may have changed: DCP on, and RCDP, I&M and ICMP off.
            Settings();
            // As the client does first; the scan interfaces are loaded in the background until then.
            _Host.Send("req-get-scan_interfaces").WaitFor(p => p["Value"] != null);
        }

        /// <summary>
        /// Each save replaces the stored settings; with no icmpRange, ICMP is off and IpRange is
        /// null.
        /// </summary>
        private void Settings(string nic = Pni0, bool imData = false, string icmpRange = null, bool rcdp = false) => _Host.Send("pnikey-save-app-settings",
            new { SelectedScanInterface = new { PhysicalAddress = nic }, IsDcp = true, IsRcdp = rcdp, IsAdditionalInfoRequired = imData,
                IsIcmp = icmpRange != null, IpRange = icmpRange, TimeOutIntervalInMilliSeconds = 2000, NumberOfTrials = 3 });

        /// <summary>
        /// Null when a push has no Messages, so it works as a wait condition for the first push
        /// that carries a status.
        /// </summary>
        private static string Code(JToken push) => (string)push["Messages"]?[0]?["Code"];

        /// <summary>The stand-in devices (by default the PROFINET ones) as the scan last reports them, by MAC.</summary>
        internal static Dictionary<string, JToken> Scan(IEnumerable<string> macs = null)
        {
            // Waits for ScanCompleted, keeps only the wanted MACs, and where a device is reported
            // more than once keeps its last report.
            var client = _Host.Send("req-nodescan");
            client.WaitFor(p => (string)p["Status"] == "ScanCompleted");
            return client.Received.Select(r => r.Data).Where(d => (macs ?? Macs).Contains((string)d["MacAddress"]))
                .GroupBy(d => (string)d["MacAddress"]).ToDictionary(g => g.Key, g => g.Last());
        }

        /// <summary>Sends a job for the device with the changed fields; returns the code of its reply.</summary>
        internal static string Set(string key, JToken device, object changes)
        {
            // Cloned so the caller's scan result stays unchanged; Merge overwrites only the given
            // fields.
            var d = device.DeepClone();
            ((JObject)d).Merge(JObject.FromObject(changes));
            // Returns the code of the first push that carries one.
            return Code(_Host.Send(key, d.ToString()).WaitFor(p => Code(p) != null));
        }

        [Fact]
        public void ScanInterfacesListPni0AndTheScanFindsTheDevices()
        {
            var nics = _Host.Send("req-get-scan_interfaces").WaitFor(p => p["Value"] != null)["Value"];
            // An interface's name is its name followed by its IPv4 address in parentheses.
            Assert.Contains(nics, n => (string)n["PhysicalAddress"] == Pni0 && (string)n["Name"] == "pni0 ( 192.168.250.1 )");
            var devices = Scan();
            Assert.Equal(Macs, devices.Keys.OrderBy(m => m));
            Assert.All(devices.Values, d => Assert.Equal(("Dcp", "PNI stand-in device", "255.255.255.0"),
                ((string)d["ScanProtocol"], (string)d["Manufacturer"], (string)d["SubnetMask"])));

            // An interface address that matches no interface makes the scan fail with a settings
            // error.
            Settings("02504E49FFFF");
            Assert.Equal("DeviceScan-AppSettingError", Code(_Host.Send("req-nodescan").WaitFor(p => Code(p) != null)));
        }

        [Fact]
        public void RcdpScanListsTheRcdpDevicesWithTheirData()
        {
            // The RCDP devices of the stand-in (02504E490101/2) answer the RCDP scan that runs after DCP with IsRcdp.
            Settings(rcdp: true);
            var client = _Host.Send("req-nodescan");
            client.WaitFor(p => (string)p["Status"] == "ScanCompleted");
            // MACs starting 02504E4901 are the RCDP devices; Distinct folds repeated reports of
            // the same device into one.
            var found = client.Received.Select(r => r.Data).Where(d => ((string)d["MacAddress"])?.StartsWith("02504E4901") == true)
                .Select(d => $"{d["MacAddress"]} {d["ScanProtocol"]} {d["Manufacturer"]} {d["DeviceName"]} {d["IpAddress"]}").Distinct();
            Assert.Equal(new[] { "02504E490101 Rcdp RCDP stand-in device 1$%2.1.1$%RC00000001 rcdp-standin-1 192.168.250.31",
                "02504E490102 Rcdp RCDP stand-in device 2$%2.1.2$%RC00000002 rcdp-standin-2 192.168.250.32" }, found.OrderBy(d => d));
        }

        [Fact]
        public void IcmpScanIdentifiesTheDevicesThroughTheIOLayer()
        {
            // DCP off, so the devices are found by ping; the IO layer stand-in holds them as MSPS (SCALANCE) devices.
            Dictionary<string, JToken> ScanByPing(object modes)
            {
                // Built as a JObject so the mode flags can be merged in; DCP is left unset, so the
                // devices can only be found by ping.
                var settings = JObject.FromObject(new { SelectedScanInterface = new { PhysicalAddress = Pni0 }, IsIcmp = true,
                    IpRange = "192.168.250.11-192.168.250.12", TimeOutIntervalInMilliSeconds = 1000, NumberOfTrials = 2 });
                settings.Merge(JObject.FromObject(modes));
                _Host.Send("pnikey-save-app-settings", settings.ToString());
                return Scan();
            }
            // With only the plain ICMP mode the devices are found, but they have no manufacturer.
            var unidentified = ScanByPing(new { IsRosIcmp = true });
            Assert.Equal(Macs, unidentified.Keys.OrderBy(m => m));
            Assert.All(unidentified.Values, d => Assert.Equal(("Icmp", ""), ((string)d["ScanProtocol"], (string)d["Manufacturer"])));

            // With the second mode added the devices are identified, and each serial number
            // carries the device's address.
            var identified = ScanByPing(new { IsRosIcmp = true, IsScalanceIcmp = true });
            Assert.Equal(new[] { "ScalanceIcmp PNI stand-in device SN-192.168.250.11", "ScalanceIcmp PNI stand-in device SN-192.168.250.12" },
                identified.Values.Select(d => $"{d["ScanProtocol"]} {d["Manufacturer"]} {d["SerialNumber"]}").OrderBy(d => d));
        }

        [Fact]
        public void NameAndIpSetShowInTheNextScan()
        {
            var found = Scan();
            foreach (var (mac, n) in Macs.Select((m, i) => (m, i + 1)))
            {
                Assert.Equal("StationNameParametersInvalid", Set("req-set-profinet-name", found[mac], new { NameOfStation = new string('a', 241) }));
                Assert.Equal("IpParametersInvalid", Set("req-set-ip-address", found[mac], new { IpAddress = "0.0.0.0" }));
                Assert.Equal("StationNameParametersSet", Set("req-set-profinet-name", found[mac], new { NameOfStation = $"renamed-{n}" }));
                Assert.Equal("IpParametersSet", Set("req-set-ip-address", found[mac], new { IpAddress = $"192.168.250.2{n}" }));
            }
            var changed = Scan();
            foreach (var (mac, n) in Macs.Select((m, i) => (m, i + 1)))
            {
                Assert.Equal(($"renamed-{n}", $"192.168.250.2{n}"), ((string)changed[mac]["NameOfStation"], (string)changed[mac]["IpAddress"]));
                // Puts back the name and address from the first scan.
                Set("req-set-profinet-name", changed[mac], new { NameOfStation = (string)found[mac]["NameOfStation"] });
                Set("req-set-ip-address", changed[mac], new { IpAddress = (string)found[mac]["IpAddress"] });
            }
            var back = Scan();
            Assert.All(Macs, m => Assert.Equal(((string)found[m]["NameOfStation"], (string)found[m]["IpAddress"]),
                ((string)back[m]["NameOfStation"], (string)back[m]["IpAddress"])));
        }

        [Fact]
        public void DhcpClientAndResetToFactoryShowInTheNextScan()
        {
            var found = Scan();
            foreach (var mac in Macs)
                Assert.Equal("DhcpParametersSet", Set("req-set-dhcp-client", found[mac], new { IsDhcpEnabled = true, DhcpSelectedOption = 1 }));
            // The scan reports the DHCP address mode of the IP block as DhcpSelectedOption.Dhcp (6); a set address as None (5).
            Assert.All(Scan().Values, d => Assert.Equal(6, (int)d["DhcpSelectedOption"]));

            foreach (var mac in Macs)
                _Host.Send("req-reset-to-factory", found[mac].ToString()).Quiet(1000);
            var reset = Scan();
            // The reset clears the name of station; only the name is put back afterwards.
            Assert.All(reset.Values, d => Assert.Equal(("", 5), ((string)d["NameOfStation"], (int)d["DhcpSelectedOption"])));
            foreach (var mac in Macs)
                Set("req-set-profinet-name", reset[mac], new { NameOfStation = (string)found[mac]["NameOfStation"] });
            var back = Scan();
            Assert.All(Macs, m => Assert.Equal((string)found[m]["NameOfStation"], (string)back[m]["NameOfStation"]));
        }

        [Fact]
        public void FlashLedStartsAndStops()
        {
            var found = Scan();
            foreach (var (mac, n) in Macs.Select((m, i) => (m, i + 1)))
            {
                // Counts the flashing lines the device writes to its log; devN matches the n-th
                // MAC.
                int Flashes() => File.ReadAllLines("/tmp/pnidevice.log").Count(l => l.StartsWith($"dev{n} LED flashing"));
                var before = Flashes();
                Assert.Equal("StartFlashLedCommand", Set("req-flash-led", found[mac], new { IsFlashing = true }));
                // 4 s lets at least two signals through at a 3 s interval: one at the start and
                // one 3 s later.
                Task.Delay(4000).Wait();
                Assert.Equal("StopFlashLedCommand", Set("req-flash-led", found[mac], new { IsFlashing = false }));
                var flashed = Flashes();
                Task.Delay(4000).Wait();
                // The signal is sent again every 3 s while the LED flashes, and no more once stopped.
                Assert.True(flashed - before >= 2, $"{flashed - before} signals");
                Assert.Equal(flashed, Flashes());
            }
        }

        [Fact]
        public void ReadImDataReturnsTheImDataOfEachDevice()
        {
            var devices = Scan().Values.ToArray();
            var read = new { ProcessingType = 2, ScannedDeviceList = devices };
            // With I&M reading off in the settings, the job completes at once with a note and no
            // data.
            var off = _Host.Send("req-read-im-data", read).WaitFor(p => Code(p) != null)["Messages"][0];
            Assert.Equal(("ImDataReadCompleted", "Fetch additional info not enabled."), ((string)off["Code"], (string)off["Description"]));

            Settings(imData: true);
            var client = _Host.Send("req-read-im-data", read);
            client.WaitFor(p => Code(p) == "ImDataReadCompleted", 60);
            // Only pushes whose ImDataParameters is an object carry a device's data.
            var im = client.Received.Select(r => r.Data["ImDataParameters"]).Where(d => d?.Type == JTokenType.Object).ToList();
            Assert.Equal(new[] { "PNI-STANDIN-001 SN00000001 function 1", "PNI-STANDIN-002 SN00000002 function 2" }, im.Select(d =>
                $"{d["OrderId"]["Value"]} {d["SerialNumber"]["Value"]} {d["PlantDesignation"]["Value"]}").OrderBy(o => o));

            // No PROFINET device with an address: the read completes at once.
            Assert.Equal("ImDataReadCompleted", Code(_Host.Send("req-read-im-data", new { ProcessingType = 2, ScannedDeviceList = new[] {
                new { ScanProtocol = "Dcp", MacAddress = "02504E490009", IpAddress = "0.0.0.0", SubnetMask = "255.255.255.0", Gateway = "0.0.0.0" } } })
                .WaitFor(p => Code(p) != null, 5)));
        }

        [Fact]
        public void StopNodeScanEndsTheRunningScanAndCancelEndsTheImRead()
        {
            // The ICMP part of this scan takes about 50 s (254 addresses, 3 trials of 2 s, 32 at a time) unless stopped.
            Settings(icmpRange: "192.168.250.1-192.168.250.254");
            // Send blocks until the scan ends, so it runs on a pool thread while the test thread
            // sends the stop.
            var scan = Task.Run(() => _Host.Send("req-nodescan"));
            Task.Delay(8000).Wait();
            Assert.False(scan.IsCompleted);
            // The scan has been running for 8 s; after the stop it must end within 15 s and still
            // report ScanCompleted.
            _Host.Send("req-stop-nodescan");
            Assert.True(scan.Wait(TimeSpan.FromSeconds(15)));
            Assert.Contains(scan.Result.Quiet(100), r => (string)r.Data["Status"] == "ScanCompleted");

            Settings(imData: true);
            var devices = Scan().Values.ToArray();
            var read = _Host.Send("req-read-im-data", new { ProcessingType = 2, ScannedDeviceList = devices });
            // The cancel follows the read at once, so neither the completed code nor any I&M data
            // may arrive in the next 3 s.
            _Host.Send("req-cancel-background-operations");
            Assert.DoesNotContain(read.Quiet(3000), r => Code(r.Data) == "ImDataReadCompleted" || r.Data["ImDataParameters"]?.Type == JTokenType.Object);
        }

        [Fact]
        public void PingAndCheckConnectionReachTheDevices()
        {
            var devices = Scan().Values.OrderBy(d => (string)d["MacAddress"]).ToList();
            var invalid = devices[0].DeepClone();
            invalid["IpAddress"] = "0.0.0.0";
            var ping = _Host.Send("req-ping", new { ChangedDeviceList = devices.Append(invalid) });
            ping.WaitFor(p => (string)p["Status"] == "End");
            Assert.Equal(new[] { "Ping-Device-Success", "Ping-Device-Success", "Ping-Device-Invalid" }, ping.Received.Select(r => Code(r.Data)).Where(c => c != null));

            // A MAC and address that no device answers, expected to report a network failure.
            var unreachable = new { MacAddress = "02504E4900FF", IpConfiguration = new { IpAddress = "192.168.250.50" } };
            var check = _Host.Send("req-check-connection", new { Devices = devices.Select(d => (object)new { MacAddress = (string)d["MacAddress"],
                IpConfiguration = new { IpAddress = (string)d["IpAddress"] } }).Append(unreachable) });
            // The replies are compared in order: the two devices sorted by MAC, then the
            // unreachable one.
            Assert.Equal(new[] { "Connected", "Connected", "NetworkFailure" }, check.Quiet(500).Select(r => (string)r.Data["Description"]));
        }
    }
}
