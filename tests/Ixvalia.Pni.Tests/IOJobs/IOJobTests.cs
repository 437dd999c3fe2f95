/*
 * Runs whole jobs end to end. Each test sends a request key with anonymous-object data through
 * ProgramHost, waits for the pushed statuses and checks the last ones for one device. Run waits
 * for the job-wide AllOperationsCompleted push, which carries no device identifier, then keeps the
 * pushes whose DeviceIdentifier is the device's MAC; EndsWith then checks the final two. The
 * constructor runs the prerequisites check and driver query before choosing the scan interface,
 * and transfer tests get a free port from FreePort. The two bulk tests skip the request keys and
 * drive IOBulkConfigurationHandler directly against the host's IIOService.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.NetworkDiscovery;
using Newtonsoft.Json.Linq;
using Xunit;
using InformationModel = Ixvalia.Pni.Core.Interfaces.DeviceInformationModel;

namespace Ixvalia.Pni.Tests.IOJobs
{
    /// <summary>
    /// The IO jobs sent by their keys through the program's own container and run by the job system against the
    /// native IO layer stand-in (stubs/IOLayer, built beside the test assemblies); devices are given by address in
    /// the test network, whose pni0 is the scan interface. The stand-in keeps per-address state, so each test has
    /// its own device.
    /// </summary>
    public class IOJobTests : System.IDisposable
    {
        /// <summary>
        /// A per-test folder for uploaded and downloaded files, deleted with its contents in
        /// Dispose after the host is disposed.
        /// </summary>
        private readonly string _Dir = Directory.CreateTempSubdirectory("io").FullName;
        private readonly ProgramHost _Host = new ProgramHost();

        public IOJobTests()
        {
            // As the client does: the prerequisites check, then pni0 as the scan interface.
            _Host.Send("pnikey-check-prereq");
            _Host.Get<INetworkDiscovery>().IsDriverInstalled();
            SelectInterface("02504E49FF01");
        }

        private void SelectInterface(string mac) =>
            _Host.Send("pnikey-save-app-settings", new { SelectedScanInterface = new { PhysicalAddress = mac }, IsDcp = true });

        public void Dispose()
        {
            _Host.Dispose();
            Directory.Delete(_Dir, true);
        }

        /// <summary>
        /// n is written as two upper-case hex digits, so Mac(31) is 02504E49001F while Ip(31) is
        /// 192.168.250.31. Each number thus names one device by both addresses.
        /// </summary>
        private static string Mac(int n) => $"02504E4900{n:X2}";

        private static string Ip(int n) => $"192.168.250.{n}";

        /// <summary>
        /// Serialized as the job's device entry; os and family default to SCALANCE and
        /// ScalanceMsps.
        /// </summary>
        private static object Device(int n, string os = "SCALANCE", string family = "ScalanceMsps") =>
            new { MacAddress = Mac(n), OperatingSystem = os, Family = family, IpConfiguration = new { IpAddress = Ip(n) } };

        private static string FreePort()
        {
            // Port 0 lets the operating system pick a free UDP port. The socket is closed on
            // return, leaving the number for the server the job starts.
            using var udp = new UdpClient(0);
            return ((IPEndPoint)udp.Client.LocalEndPoint).Port.ToString();
        }

        /// <summary>Sends the job, waits for AllOperationsCompleted and returns the device's statuses.</summary>
        private List<(DeviceStatusType Status, string Description, string Information)> Run(string key, object data, int n)
        {
            var client = _Host.Send(key, data);
            // The completion push with a null or empty DeviceIdentifier belongs to the job as a
            // whole; 60 is the wait limit passed to WaitFor.
            client.WaitFor(p => (int?)p["Status"] == (int)DeviceStatusType.AllOperationsCompleted && (string)p["DeviceIdentifier"] is null or "", 60);
            // Only this device's pushes are kept, in arrival order, mapped to status, description
            // and additional information.
            return client.Received.Select(p => p.Data).Where(p => (string)p["DeviceIdentifier"] == Mac(n))
                .Select(p => ((DeviceStatusType)(int)p["Status"], (string)p["Description"], (string)p["AdditionalInformation"])).ToList();
        }

        /// <summary>The device's operation ends with the given status, then the device is reported completed.</summary>
        private static void EndsWith(DeviceStatusType status, List<(DeviceStatusType Status, string, string)> statuses) =>
            Assert.Equal(new[] { status, DeviceStatusType.DeviceCompleted }, statuses.TakeLast(2).Select(s => s.Status));

        [Fact]
        public void RestartDevice() =>
            EndsWith(DeviceStatusType.DeviceRestarted, Run("req-restart-device", new { Devices = new[] { Device(31) } }, 31));

        [Fact]
        public void FileUploadIsPulledFromTheInternalTftpServer()
        {
            var file = Path.Combine(_Dir, "config.cfg");
            File.WriteAllText(file, "ip 192.168.250.32\n");
            // The internal TFTP server gets an address in the test network and a free port, and
            // the device pulls the file from it.
            var statuses = Run("req-file-upload", new { Devices = new[] { Device(32) }, ServerAddress = "192.168.250.1", ServerPort = FreePort(),
                FileToUpload = new[] { file }, ServerType = "Internal", ServerProtocol = "Tftp", DeviceOperatingSystem = "SCALANCE" }, 32);
            EndsWith(DeviceStatusType.DeviceFileUploadSuccess, statuses);

            // A ROS entry "prefix:path" is served from the path's folder.
            statuses = Run("req-file-upload", new { Devices = new[] { Device(39, "ROS", "NornedexROS") }, ServerAddress = "192.168.250.1", ServerPort = FreePort(),
                FileToUpload = new[] { "config:" + file }, ServerType = "Internal", ServerProtocol = "Tftp", DeviceOperatingSystem = "ROS" }, 39);
            EndsWith(DeviceStatusType.DeviceFileUploadSuccess, statuses);
        }

        [Fact]
        public void FamilyFetchedThroughTheJobSystemThenFileDownloadToTheInternalTftpServer()
        {
            // As the scan handler does for a device found by ICMP: stored, then its family read in the background.
            var information = _Host.Get<IDeviceInformationModelService>();
            // S7_300 is stored as a placeholder family, and the loop below waits for the
            // background fetch to replace it.
            information.AddDeviceInformation(new InformationModel(Mac(33), Ip(33), "SCALANCE XB208", "", DeviceFamily.S7_300));
            information.FetchScalenceDeviceFamilyInBackGround(new PniDevice(Mac(33), DeviceOperatingSystem.None,
                new IpAddressConfiguration { IpAddress = Ip(33) }, DeviceFamily.S7_300, "SCALANCE XB208"));
            // Polls at most 100 times, 100 ms apart (about ten seconds), until the stored family
            // changes.
            for (var i = 0; i < 100 && information.GetDeviceInformation(Mac(33)).Family == DeviceFamily.S7_300; i++)
                Thread.Sleep(100);
            Assert.Equal(DeviceFamily.ScalanceMsps, information.GetDeviceInformation(Mac(33)).Family); // the stand-in's MSPS

            // The download takes the family stored above.
            var statuses = Run("req-file-download", new { Devices = new[] { new { ScanProtocol = "Dcp", MacAddress = Mac(33), IpAddress = Ip(33),
                SubnetMask = "255.255.255.0", Gateway = "0.0.0.0" } }, DestinationPath = _Dir, FilesToDownload = new[] { "Configuration" },
                ServerType = "Internal", ServerProtocol = "Tftp", ServerAddress = "192.168.250.1", ServerPort = FreePort(), DeviceOperatingSystem = "SCALANCE" }, 33);
            EndsWith(DeviceStatusType.SaveFileFromDeviceFinished, statuses);
            // The downloaded file's name is not fixed here, so every file below _Dir is searched
            // for text naming the device's address.
            Assert.Contains(Directory.GetFiles(_Dir, "*", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("of " + Ip(33)));
        }

        [Fact]
        public void FirmwareUploadFromTheProgramsTftpServer()
        {
            var file = Path.Combine(_Dir, "fw.fwl");
            // The last header byte, 18, equals the length of the single article number that
            // follows.
            File.WriteAllBytes(file, new byte[] { 1, 0, 0x2C, 0x01, 21 }.Concat(Encoding.ASCII.GetBytes("SIMATIC-NET FW-Loader"))
                .Concat(new byte[] { 1, 9, 0, 0, 0, 0, 0, 18 }).Concat(Encoding.ASCII.GetBytes("6GK5204-2BB10-2AA3")).ToArray());
            var statuses = Run("req-firmware-upload", new { Devices = new[] { Device(34) }, ServerAddress = "192.168.250.1", ServerPort = FreePort(),
                FirmwareFilePath = new[] { file }, ServerType = "External", ServerProtocol = "Tftp", DeviceOperatingSystem = "SCALANCE" }, 34);
            // The first status pushed for the device must carry the description JobInProgress.
            Assert.Equal("JobInProgress", statuses[0].Description);
            EndsWith(DeviceStatusType.FirmwareUpdateComplete, statuses);
        }

        [Fact]
        public void RestartWithoutAUsableInterfaceFailsTheDevicesAndRunsNoJob()
        {
            SelectInterface("02504E49FFEE"); // no such adapter here
            var client = _Host.Send("req-restart-device", new { Devices = new[] { Device(38) } });
            // With no usable adapter, the job ends with RestartDevice_Complete for no device, not
            // with AllOperationsCompleted.
            client.WaitFor(p => (int?)p["Status"] == (int)DeviceStatusType.DeviceStatusType_RestartDevice_Complete && (string)p["DeviceIdentifier"] == "");
            var pushes = client.Quiet(1000).Select(p => p.Data).ToList();
            // pni0 is selected again before the assertions, so the setting is restored even if one
            // of them fails.
            SelectInterface("02504E49FF01");
            // The first push must report the settings error. For the device, OperationFailed must
            // come before DeviceRestarting.
            Assert.Equal("DeviceScan-AppSettingError", (string)pushes[0]["Messages"][0]["Code"]);
            Assert.Equal(new[] { DeviceStatusType.OperationFailed, DeviceStatusType.DeviceRestarting },
                pushes.Where(p => (string)p["DeviceIdentifier"] == Mac(38)).Select(p => (DeviceStatusType)(int)p["Status"]));
        }

        [Fact]
        public void NonDefaultCredentialsRefusedThenRetriedWithTheDefaultOnes()
        {
            // Non-default credentials and community strings are saved before the restart, so the
            // first attempt uses them.
            _Host.Send("pnikey-save-non-default-settings", new { UserName = "operator", Password = "secret", ReadCommunityString = "pub2", ReadwriteCommunityString = "priv2" });
            var statuses = Run("req-restart-device", new { Devices = new[] { Device(35) } }, 35);
            // Expected sequence: the attempt with non-default credentials, then a retry with the
            // default ones, then success. Descriptions not starting with Restart are filtered out.
            Assert.Equal(new[] { "RestartDeviceExecuteWithNonDefaultCredentials", "RestartDeviceExecuteWithDefaultCredentials", "RestartDeviceSuccess" },
                statuses.Select(s => s.Description).Where(d => d.StartsWith("Restart")));
            EndsWith(DeviceStatusType.DeviceRestarted, statuses);
        }

        [Fact]
        public void FileTheDeviceCannotLoadFailsTheDevice()
        {
            var missing = Path.Combine(_Dir, "missing.csv");
            // An external SFTP server is given no address or port, and the path names a file that
            // was never written.
            var statuses = Run("req-file-upload", new { Devices = new[] { Device(36, "ROS", "NornedexROS") }, FileToUpload = new[] { "config:" + missing },
                ServerType = "External", ServerProtocol = "Sftp", DeviceOperatingSystem = "ROS" }, 36);
            // The additional information must name the missing path.
            Assert.Contains(statuses, s => s.Description == "FileUploadFail" && s.Information.Contains(missing + " does not exist"));
            EndsWith(DeviceStatusType.OperationFailed, statuses);
        }

        [Fact]
        public void BulkConfigurationReadsTheSystemDataOfADevice()
        {
            // As the scan handler builds it for the system data of the found devices.
            var device = new DeviceScanData(IxvaliaProtocolType.LLrpIxvalia.ToString(), "SCALANCE XB208", "", IPAddress.Parse(Ip(37)),
                IPAddress.Parse("255.255.255.0"), IPAddress.Any, PhysicalAddress.Parse(Mac(37)), null, null, DhcpSelectedOption.None, null) { DeviceFamily = DeviceFamily.ScalanceMsps };
            // The current data is a clone while the new data is the device itself, so the entry
            // holds two separate objects.
            var cache = new Dictionary<string, DeviceConfigurationsActionData> { [Mac(37)] = new() { CurrentDeviceData = device.Clone(), NewConfigurationData = device } };
            var statuses = new BlockingCollection<OverallStatus>();
            // The status callback queues each overall status and ignores its other arguments.
            var bulk = new IOBulkConfigurationHandler(_Host.Get<IIOService>(), (s, d, c, t) => statuses.Add(s), null, IOActionType.LaunchDeviceDiscovery,
                (RequestPriorityType.Normal, RequestPriorityValue.Medium), cache, null, "bulk", false, true);
            // OverallStatus.Invalid is queued only as a marker for AllOperationsCompleted, so both
            // events arrive through one queue in order.
            bulk.DeviceConfigurationManager.AllOperationsCompleted += () => statuses.Add(OverallStatus.Invalid);
            // Current and new data are equal here; the test expects the discovery operation alone
            // to make an IO action needed.
            bulk.CheckAndAddIOLayerActionNeededDevice(cache[Mac(37)].CurrentDeviceData, cache[Mac(37)].CurrentDeviceData.Clone(), Operations.OperationLaunchDeviceDiscovery);
            Assert.True(bulk.IOActionsNeeded);
            bulk.Execute();

            // Each TryTake waits up to 30000 ms, and DeviceSummary must come before the completion
            // marker.
            Assert.True(statuses.TryTake(out var summary, 30000));
            Assert.Equal(OverallStatus.DeviceSummary, summary);
            Assert.True(statuses.TryTake(out var end, 30000));
            Assert.Equal(OverallStatus.Invalid, end); // AllOperationsCompleted
        }

        [Fact]
        public void BulkSnmpCommunitiesOnAFamilyWithoutAReadCommunityMethodStillComplete()
        {
            // VxWorks 200 has a write-community method but no read-community one; both go in one batch.
            var device = new DeviceScanData(IxvaliaProtocolType.LLrpIxvalia.ToString(), "SCALANCE XB208", "", IPAddress.Parse(Ip(41)),
                IPAddress.Parse("255.255.255.0"), IPAddress.Any, PhysicalAddress.Parse(Mac(41)), null, null, DhcpSelectedOption.None, null)
                { DeviceFamily = DeviceFamily.ScalanceVxWorks200 };
            var changed = device.Clone();
            // Only SnmpData differs from the current data, with both a read and a write community
            // string set.
            changed.SnmpData = new SnmpData { IsSnmpVersion1Required = true, SnmpVersion = "v1", IsSnmpV1V2ReadOnly = "false",
                ReadCommunityString = "pub2", WriteCommunityString = "priv2" };
            var cache = new Dictionary<string, DeviceConfigurationsActionData> { [Mac(41)] = new() { CurrentDeviceData = device, NewConfigurationData = changed } };
            var completed = new ManualResetEventSlim();
            var bulk = new IOBulkConfigurationHandler(_Host.Get<IIOService>(), (s, d, c, t) => { }, null, IOActionType.Setter,
                (RequestPriorityType.Normal, RequestPriorityValue.Medium), cache, null, "bulk-snmp", false, false);
            // Completion is the only signal checked; the empty callback drops the overall
            // statuses.
            bulk.DeviceConfigurationManager.AllOperationsCompleted += completed.Set;
            bulk.CheckAndAddIOLayerActionNeededDevice(changed, device, Operations.SetSnmpData);
            Assert.True(bulk.IOActionsNeeded);
            bulk.Execute();

            // Passes if AllOperationsCompleted fires within 30000 ms.
            Assert.True(completed.Wait(30000));
        }
    }
}
