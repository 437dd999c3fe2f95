/*
 * Checks two paths of device jobs. The first test runs a restart job for two devices through the
 * job execution system and the real IO service. It reads the status pushes from a recording client
 * context until AllOperationsCompleted arrives, then checks each device's own statuses. The second
 * test puts one actor in the static GlobalActorsStage.IOServiceActor slot. That actor starts the
 * operation actor found for each DeviceOperation and records the action name of the IO request
 * that comes back, so the lookup by family, operation type and name can be checked.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.DeviceConfigurations;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Utilities;
using Newtonsoft.Json.Linq;
using Serilog;
using Xunit;

namespace Ixvalia.Pni.Tests.Jobs
{
    /// <summary>Shares the static actor and IO globals (GlobalActorsStage, IOService listeners) with the IO tests.</summary>
    [Collection("GlobalActorsStage")]
    public class JobExecutionTests
    {
        private class ClientContext : IClientContext
        {
            /// <summary>
            /// NotifyData parses each push and adds it here, so pushes from job threads reach the
            /// test thread in arrival order.
            /// </summary>
            public readonly BlockingCollection<JObject> Statuses = new();
            public string OperationsIdentifier { get; } = Guid.NewGuid().ToString();
            public IList<string> Meta { get; } = new List<string>();
            public PniUser UserData { get; set; }
            public void Initialize(string connectionIdentifier, RequestTransferObject request, PniUser userData = null) { }
            /// <summary>
            /// Each push must be a JSON object, because JObject.Parse rejects any other JSON value.
            /// </summary>
            public void NotifyData(string data, int progress = 100, bool hasStatus = false) => Statuses.Add(JObject.Parse(data));
            public void Dispose() { }
        }

        /// <summary>
        /// The device starts with DeviceOperatingSystem.None and is returned through
        /// GetOperatingSystemFromDeviceFamily, so the family decides what the job runs.
        /// </summary>
        private static IDevice Device(string mac, string ip, DeviceFamily family) =>
            new PniDevice(mac, DeviceOperatingSystem.None, new IpAddressConfiguration { IpAddress = ip }, family).GetOperatingSystemFromDeviceFamily();

        /// <summary>Needs the IO layer stand-in (stubs/IOLayer/build.sh) in the test's output folder; it answers "passed".</summary>
        [Fact]
        public void ScheduledRestartJobReportsEachDeviceAndCompletes()
        {
            var logger = new LoggerService(new LoggerConfiguration().CreateLogger());
            var credentials = new DeviceCredentialService();
            // The IO service and the job system share one credentials service and one logger.
            IJobExecutionSystem jobs = new JobExecutionSystem.JobExecutionSystem(new IOService(credentials, logger), credentials, null, logger, new JobExecutionSystem.ActorSystemManager());
            var client = new ClientContext();
            var devices = new List<IDevice> { Device("00-0E-8C-00-00-01", "127.0.0.1", DeviceFamily.ScalanceMsps), Device("00-0A-DC-00-00-02", "127.0.0.2", DeviceFamily.NornedexROS) };
            var restart = new PniRestartDevice(devices);
            // Each device maps to a one-item list: a Restart_Device write with the shared
            // PniRestartDevice data, tagged with the client's OperationsIdentifier.
            var jobData = new DeviceConfigurationsJobData(client, devices.ToDictionary(d => d, d => (IList<DeviceOperation>)new List<DeviceOperation>
                { new(d, DeviceOperationType.Write, DeviceOperationName.Restart_Device, restart, client.OperationsIdentifier) }));
            var completed = new ManualResetEventSlim();
            // The handler is attached before ScheduleJob, so a job that finishes at once still
            // sets the event.
            jobData.JobCompleted += completed.Set;

            jobs.ScheduleJob(jobData);

            var statuses = new List<JObject>();
            // The loop stops at AllOperationsCompleted or after 10 s without a push. In the second
            // case the next assertion fails, or Last throws when nothing arrived.
            while (client.Statuses.TryTake(out var status, TimeSpan.FromSeconds(10)))
            {
                statuses.Add(status);
                // The JSON carries the status as an integer, so it is cast through int to the
                // enum.
                if ((DeviceStatusType)(int)status["Status"] == DeviceStatusType.AllOperationsCompleted) break;
            }
            Assert.Equal(DeviceStatusType.AllOperationsCompleted, (DeviceStatusType)(int)statuses.Last()["Status"]);
            // JobCompleted is raised apart from the final push, so it gets its own 5 s wait.
            Assert.True(completed.Wait(TimeSpan.FromSeconds(5)));
            foreach (var device in devices)
            {
                // Only pushes whose DeviceIdentifier equals this device's MAC, for example
                // "00-0E-8C-00-00-01", are kept; pushes without the field read as null and drop
                // out.
                var own = statuses.Where(s => (string)s["DeviceIdentifier"] == device.MacAddress).Select(s => (DeviceStatusType)(int)s["Status"]).ToList();
                Assert.Contains(DeviceStatusType.DeviceRestarted, own);
                Assert.DoesNotContain(DeviceStatusType.OperationFailed, own);
                // The device's last status must be DeviceCompleted, which places it after
                // DeviceRestarted.
                Assert.Equal(DeviceStatusType.DeviceCompleted, own.Last());
            }
        }

        /// <summary>Starts the actor DeviceOperationActorFactory finds for an operation, as a device actor does, and
        /// stands in for the IO service actor its task sends the request to.</summary>
        private class DeviceAndIo : ReceiveActor
        {
            public DeviceAndIo(BlockingCollection<string> actionNames)
            {
                // When no operation actor exists, "none" is recorded so Run answers at once
                // instead of waiting out its timeout. Initialize is told before Start, and Akka
                // keeps that order between one sender and one receiver.
                Receive<DeviceOperation>(op =>
                {
                    var operationActor = Context.GetOperationActor(op);
                    if (operationActor == null) actionNames.Add("none");
                    operationActor?.Tell(new InitializeDeviceOperation(op));
                    operationActor?.Tell(new StartOperationExecution());
                });
                // The IO request must hold exactly one operation. Otherwise Single throws, nothing
                // is recorded, and Run returns null after 10 s.
                Receive<PerformIOSetOperation>(msg => actionNames.Add(msg.Request.Operations.Single().ActionName));
                Receive<PerformIOGetOperation>(msg => actionNames.Add(msg.Request.Operations.Single().ActionName));
            }
        }

        [Fact]
        public void OperationActorIsFoundByOperatingSystemOperationTypeAndName()
        {
            // The operation table and the static credentials service must be set before any
            // lookup.
            DeviceOperationActorFactory.UpDateDeviceOperations(DeviceOperationsMeta.DeviceOperations);
            ActorSystemServices.CredentialsService = new DeviceCredentialService();
            // A unique system name keeps parallel systems apart, and the using statement shuts
            // this one down at the end.
            using var system = Akka.Actor.ActorSystem.Create("jobs" + Guid.NewGuid().ToString("N"));
            var actionNames = new BlockingCollection<string>();
            var deviceAndIo = system.ActorOf(Props.Create(() => new DeviceAndIo(actionNames)));
            // Operation actors send their IO requests to this global, so they come back to
            // deviceAndIo to be recorded.
            GlobalActorsStage.IOServiceActor = deviceAndIo;
            string Run(DeviceFamily family, DeviceOperationType type, DeviceOperationName name, DeviceConfiguration data = null)
            {
                var device = Device("00-0E-8C-00-00-03", "127.0.0.3", family);
                // Without data, the device's own restart data is used; each operation gets a fresh
                // identifier.
                deviceAndIo.Tell(new DeviceOperation(device, type, name, data ?? new PniRestartDevice(new List<IDevice> { device }), Guid.NewGuid().ToString()));
                // Takes one action name, or null after 10 s. Each Run depends on every earlier Run
                // having added exactly one entry.
                return actionNames.TryTake(out var actionName, TimeSpan.FromSeconds(10)) ? actionName : null;
            }

            // The same Restart_Device write resolves to a different action for each family.
            Assert.Equal("SetDeviceRestart", Run(DeviceFamily.ScalanceMsps, DeviceOperationType.Write, DeviceOperationName.Restart_Device));
            Assert.Equal("SetFirmwareActivation_6", Run(DeviceFamily.NornedexROS, DeviceOperationType.Write, DeviceOperationName.Restart_Device));
            Assert.Equal("SetFirmwareActivation_5", Run(DeviceFamily.NornedexROX2, DeviceOperationType.Write, DeviceOperationName.Restart_Device));
            Assert.Equal("SetActivationNRestart_RC", Run(DeviceFamily.Ident, DeviceOperationType.Write, DeviceOperationName.Restart_Device));
            Assert.Equal("SetIPConfiguration_ROX2", Run(DeviceFamily.NornedexROX2, DeviceOperationType.Write, DeviceOperationName.SET_IP_ADDRESS, new IpAddressConfiguration { IpAddress = "127.0.0.4" }));
            // ScalanceMsps with SET_IP_ADDRESS, a Read of Restart_Device, and the S7_1500 family
            // each have no operation actor, so all three give "none".
            Assert.Equal("none", Run(DeviceFamily.ScalanceMsps, DeviceOperationType.Write, DeviceOperationName.SET_IP_ADDRESS));
            Assert.Equal("none", Run(DeviceFamily.ScalanceMsps, DeviceOperationType.Read, DeviceOperationName.Restart_Device));
            Assert.Equal("none", Run(DeviceFamily.S7_1500, DeviceOperationType.Write, DeviceOperationName.Restart_Device));
        }
    }
}
