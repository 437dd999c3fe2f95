using System.Collections.Generic;
using System.Linq;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Utilities;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixvalia.Pni.Tests.DcpJobs
{
    /// <summary>
    /// req-bulk-configuration sent as the program routes it (ProgramHost) to the PROFINET device stand-ins of the
    /// test network and to the IO layer stand-in. Each test sets back what it changes.
    /// </summary>
    public class BulkConfigurationTests
    {
        private static readonly string[] Macs = { "02504E490001", "02504E490002" };
        private static readonly string[] RcdpMacs = { "02504E490101", "02504E490102" };
        private static readonly ProgramHost _Host = ProgramHost.Scanning;

        public BulkConfigurationTests()
        {
            // As Program.Main does once the container is built: the IO layer's progress goes through this service.
            ServiceUtilities.ConfigurationsStatusService = _Host.Get<IDeviceConfigruationsStatusService>();
            _Host.Send("pnikey-save-app-settings", new { SelectedScanInterface = new { PhysicalAddress = "02504E49FF01" }, IsDcp = true, IsRcdp = true });
            _Host.Send("req-get-scan_interfaces").WaitFor(p => p["Value"] != null);
        }

        private static Dictionary<string, JToken> Scan() => DcpJobsTests.Scan(Macs.Concat(RcdpMacs));

        /// <summary>Sends the request and returns what the client got until its end.</summary>
        private static List<JToken> Bulk(IEnumerable<JToken> devices, Operations operations, object changedData = null)
        {
            var client = _Host.Send("req-bulk-configuration", new { ChangedDeviceList = devices, OperationsList = operations, ChangedData = changedData,
                SelectedProfinetNameIdentifer = SelectedProfinetNameIdentifer.Sequence, SeqeunceStartIdentifier = 1 });
            client.WaitFor(p => (string)p["Status"] == "End", 60);
            // The discovery closes its capture just after the end; a scan waits for that.
            client.Quiet(1000);
            return client.Received.Select(r => r.Data).ToList();
        }

        /// <summary>The per-operation results of the bulk result pushes: device, operation, status.</summary>
        private static IEnumerable<(string, Operations, OperationStatus)> Results(IEnumerable<JToken> pushes) =>
            pushes.Where(p => p["ConfigurationResponseList"] != null).SelectMany(p => p["ConfigurationResponseList"]
                .Select(t => ((string)p["DeviceMacAddress"], t["Item1"].ToObject<Operations>(), t["Item2"].ToObject<OperationStatus>())));

        [Fact]
        public void OneRequestNamesAndAddressesTheDevicesAndConfiguresAnIODevice()
        {
            var found = Scan();
            // A device the IO layer configures (the stand-in answers any address as an MSPS device).
            var io = JToken.FromObject(new { ScanProtocol = "LLrpIxvalia", MacAddress = "02504E490040", IpAddress = "192.168.250.40",
                SubnetMask = "255.255.255.0", Gateway = "0.0.0.0", DeviceFamily = DeviceFamily.ScalanceMsps });
            var changed = (JObject)found[Macs[0]].DeepClone();
            changed.Merge(JObject.FromObject(new { IpAddress = "192.168.250.30", NameOfStation = "bulk-" }));
            var pushes = Bulk(Macs.Concat(RcdpMacs).Select(m => found[m]).Append(io), Operations.SetIp | Operations.SetProfinetName, changed);

            Assert.All(Macs, m => Assert.Equal(new[] { "IpSetSuccess", "ProfinetNameSetSuccess" },
                pushes.Where(p => (string)p["DeviceIdentifier"] == m).Select(p => (string)p["Status"]).Where(s => s.EndsWith("SetSuccess"))));
            // RCDP devices take the IP address; the name of station is refused for them (DeviceOperationApplicability).
            Assert.All(RcdpMacs, m => Assert.Contains(pushes, p => (string)p["DeviceIdentifier"] == m && (string)p["Status"] == "IpSetSuccess"));
            Assert.Equal(RcdpMacs.Select(m => (m, Operations.SetProfinetName, OperationStatus.NotSupported)), Results(pushes));
            // The IO device: the progress of its IP set, then its end.
            Assert.Contains(pushes, p => (string)p["DevicePhysicalAddress"] == "02504E490040" && (int)p["StatusType"] == (int)ConfigStatusType.Completed
                && (double)p["Progress"] > 0);
            Assert.Contains(pushes, p => (string)p["DeviceIdentifier"] == "02504E490040" && (string)p["Status"] == "DeviceOperationComplete");

            var after = Scan();
            Assert.Equal(new[] { ("bulk-1", "192.168.250.30"), ("bulk-2", "192.168.250.30") },
                Macs.Select(m => ((string)after[m]["NameOfStation"], (string)after[m]["IpAddress"])));
            Assert.All(RcdpMacs, m => Assert.Equal("192.168.250.30", (string)after[m]["IpAddress"]));
            foreach (var mac in Macs)
            {
                DcpJobsTests.Set("req-set-profinet-name", after[mac], new { NameOfStation = (string)found[mac]["NameOfStation"] });
                DcpJobsTests.Set("req-set-ip-address", after[mac], new { IpAddress = (string)found[mac]["IpAddress"] });
            }
            foreach (var mac in RcdpMacs)
                Bulk(new[] { after[mac] }, Operations.SetIp, found[mac]);
            var back = Scan();
            Assert.All(RcdpMacs, m => Assert.Equal((string)found[m]["IpAddress"], (string)back[m]["IpAddress"]));
            Assert.All(Macs, m => Assert.Equal(((string)found[m]["NameOfStation"], (string)found[m]["IpAddress"]),
                ((string)back[m]["NameOfStation"], (string)back[m]["IpAddress"])));
        }

        [Fact]
        public void AnOperationTheDeviceRefusesIsReportedAndSkipped()
        {
            var found = Scan();
            // DCP devices take no PROFIBUS parameters (DeviceOperationApplicability).
            var pushes = Bulk(Macs.Select(m => found[m]), Operations.SetProfiBus);
            Assert.Equal(Macs.Select(m => (m, Operations.SetProfiBus, OperationStatus.NotSupported)), Results(pushes));
            Assert.DoesNotContain(pushes, p => (string)p["DeviceIdentifier"] != null);
            Assert.Equal("End", (string)pushes.Last()["Status"]);
        }
    }
}
