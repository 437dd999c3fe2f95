/*
 * Tests the device operation machinery: how OperationsQueue splits a job's operations into
 * batches, and how the Akka actors for a device, an operation and its tasks report back. Each
 * actor test starts its own uniquely named actor system and places the actor under test below a
 * Collector. The actor's Context.Parent is then the collector, and whatever the actor sends it
 * lands in a BlockingCollection that WaitFor drains. Static services on ActorSystemServices and
 * GlobalActorsStage are set before the actors start.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Xunit;

namespace Ixvalia.Pni.Tests.IO
{
    /// <summary>The actor tests run alone, so they do not slow the timing-bound tests of other areas.</summary>
    [CollectionDefinition("IO actors", DisableParallelization = true)]
    public class IoActorsCollection { }

    [Collection("IO actors")]
    public class DeviceOperationsTests
    {
        /// <summary>
        /// This device is shared by every operation. Op gives each operation a new GUID identifier,
        /// so operations of the same type stay distinct.
        /// </summary>
        private static readonly IDevice Device = new PniDevice("00-11-22-33-44-55", DeviceOperatingSystem.SCALANCE,
            new IpAddressConfiguration { IpAddress = "127.0.0.1" }, DeviceFamily.ScalanceMsps);

        private static DeviceOperation Op(DeviceOperationType type, DeviceOperationName name) => new(Device, type, name, null, Guid.NewGuid().ToString());

        [Fact]
        public void OperationsQueueKeepsTableOrderThenTheJobsOtherOperationsInOrder()
        {
            var restart = Op(DeviceOperationType.Write, DeviceOperationName.Restart_Device);
            var upload = Op(DeviceOperationType.PniDeviceFileUploadOperation, DeviceOperationName.DeviceConfigurationData);
            var vlan = Op(DeviceOperationType.Vlans, DeviceOperationName.SetVlanConfig);
            var lldp = Op(DeviceOperationType.LLDP, DeviceOperationName.IdentifyOperation);
            var queue = new OperationsQueue();
            // The input order is restart, vlan, upload, lldp. The expected batches are lldp, then
            // vlan, then restart and upload together in input order, then null once the queue is
            // empty.
            queue.InitializeOperations(new List<DeviceOperation> { restart, vlan, upload, lldp });

            Assert.Equal(new[] { lldp }, queue.GetNextAvilableOperations());
            Assert.Equal(new[] { vlan }, queue.GetNextAvilableOperations());
            Assert.Equal(new[] { restart, upload }, queue.GetNextAvilableOperations());
            Assert.Null(queue.GetNextAvilableOperations());
        }

        /// <summary>Collects what the actors under test send, standing in for the IO service actor or a parent.</summary>
        private class Collector : ReceiveActor
        {
            /// <summary>
            /// With no child, every message is collected, which lets a Collector take the place of
            /// the IO service actor.
            /// </summary>
            public Collector(BlockingCollection<object> received, Func<Props> child = null)
            {
                // Messages from the test go to the child; the child's messages are collected.
                var childActor = child == null ? null : Context.ActorOf(child());
                // Messages the test sends from outside any actor have no sender, so they never
                // equal the child and are forwarded to it.
                ReceiveAny(msg => { if (childActor == null || Sender.Equals(childActor)) received.Add(msg); else childActor.Tell(msg); });
            }
        }

        [Fact]
        public void DeviceReportsAnOperationWithoutRegisteredActorAsFailedAndCompletes()
        {
            using var system = Akka.Actor.ActorSystem.Create("io" + Guid.NewGuid().ToString("N"));
            var received = new BlockingCollection<object>();
            // The static logger is set before the device actor is created.
            ActorSystemServices.LoggerService = new Ixvalia.Pni.Logger.LoggerService(new Serilog.LoggerConfiguration().CreateLogger());
            var parent = system.ActorOf(Props.Create(() => new Collector(received, () => Props.Create(() => new DeviceActor(Device)))));
            // SetVlanConfig under Vlans has no registered actor, so the device actor must report
            // OperationFailed and still send DeviceOperationsCompleted.
            parent.Tell(new PerformOperations(new List<DeviceOperation> { Op(DeviceOperationType.Vlans, DeviceOperationName.SetVlanConfig) }));

            // WaitFor discards messages of other types as it goes, so the completion message must
            // arrive after the status.
            Assert.Equal(DeviceStatusType.OperationFailed, WaitFor<DeviceStatus>(received)?.Status);
            Assert.NotNull(WaitFor<DeviceOperationsCompleted>(received));
        }

        private class IoTask : DeviceIOOperationTaskActor
        {
            /// <summary>
            /// The action name passed to the base class is the one expected in the IO request.
            /// GetIoActionData returns null.
            /// </summary>
            public IoTask(DeviceOperation operation) : base("SetDeviceRestart", operation) { }
            protected override IOActionData GetIoActionData() => null;
        }

        private class IoOperation : DeviceOperationWithDefinedTaskExecutionActor
        {
            public IoOperation() : base(TaskExecutionStrategy.RunAll) { }
            /// <summary>
            /// Creates a single task actor, built from the base class's _Operation.
            /// </summary>
            protected override void Initialize() => _TaskActors.Add(Context.ActorOf(Props.Create(() => new IoTask(_Operation))));
        }

        /// <summary>Starts the operation actor under a collecting parent, as a device actor does.</summary>
        private static void StartOperation(Akka.Actor.ActorSystem system, BlockingCollection<object> received, Func<Props> operationProps, DeviceOperation operation)
        {
            var parent = system.ActorOf(Props.Create(() => new Collector(received, operationProps)));
            // InitializeDeviceOperation goes before StartOperationExecution. Akka keeps the order
            // of one sender's messages to one receiver, so the operation actor gets them in that
            // order through the collector.
            parent.Tell(new InitializeDeviceOperation(operation));
            parent.Tell(new StartOperationExecution());
        }

        private static T WaitFor<T>(BlockingCollection<object> received)
        {
            // Each TryTake waits up to five seconds, and messages of other types are taken and
            // dropped. A five-second gap returns default, so a missing message fails the assertion
            // instead of hanging the test.
            while (received.TryTake(out var msg, TimeSpan.FromSeconds(5)))
                if (msg is T found) return found;
            return default;
        }

        [Theory]
        [InlineData(DeviceOperationType.Write, true)] // also DeviceWrite, PniDeviceFileUploadOperation, UPDATE, RESTART, DOWNLOAD
        [InlineData(DeviceOperationType.Read, false)]
        public void DeviceTaskSendsItsIORequestForTheHandlersOperationTypes(DeviceOperationType type, bool isSet)
        {
            using var system = Akka.Actor.ActorSystem.Create("io" + Guid.NewGuid().ToString("N"));
            var received = new BlockingCollection<object>();
            // IO requests go to this childless collector. The operation's own reports go to a
            // separate collection that is never read.
            GlobalActorsStage.IOServiceActor = system.ActorOf(Props.Create(() => new Collector(received, null)));
            ActorSystemServices.CredentialsService = new DeviceCredentialService();
            var operation = Op(type, DeviceOperationName.Restart_Device);
            StartOperation(system, new BlockingCollection<object>(), () => Props.Create(() => new IoOperation()), operation);

            // Write is expected to produce a set request and Read a get request. The session
            // identifier must equal the operation's identifier.
            IORequest request = isSet ? WaitFor<PerformIOSetOperation>(received)?.Request : WaitFor<PerformIOGetOperation>(received)?.Request;
            Assert.NotNull(request);
            Assert.Equal(operation.OperationIdentifier, request.SessionIdentifier);
            Assert.Equal("SetDeviceRestart", request.Operations.Single().ActionName);
        }

        private class ResultTask : ReceiveActor
        {
            /// <summary>
            /// Answers any message with a fixed result sent to its parent, the operation actor.
            /// </summary>
            public ResultTask(NetworkActionStatus status) =>
                ReceiveAny(_ => Context.Parent.Tell(new NetworkActionResult(new IOActionResultData { Status = status })));
        }

        private class TwoTaskOperation : DeviceOperationWithDefinedTaskExecutionActor
        {
            private readonly NetworkActionStatus[] _Results;
            public TwoTaskOperation(TaskExecutionStrategy strategy, NetworkActionStatus[] results) : base(strategy)
            {
                _Results = results;
                // Distinct pass and fail statuses let the test tell which outcome the operation
                // reported.
                PassStatus = DeviceStatusType.FileTransferComplete;
                FailStatus = DeviceStatusType.DeviceInValid;
            }
            protected override void Initialize()
            {
                // One task is created per result, in the order of _Results.
                foreach (var status in _Results) _TaskActors.Add(Context.ActorOf(Props.Create(() => new ResultTask(status))));
            }
        }

        /// <summary>
        /// Expected outcomes: Sequential with Failure then Success passes, and RunAll with two
        /// failures fails. OneMustFail passes with two successes and fails when the second task
        /// fails.
        /// </summary>
        [Theory]
        [InlineData(TaskExecutionStrategy.Sequential, NetworkActionStatus.Failure, NetworkActionStatus.Success, true)]
        [InlineData(TaskExecutionStrategy.RunAll, NetworkActionStatus.Failure, NetworkActionStatus.Failure, false)]
        [InlineData(TaskExecutionStrategy.OneMustFail, NetworkActionStatus.Success, NetworkActionStatus.Success, true)]
        [InlineData(TaskExecutionStrategy.OneMustFail, NetworkActionStatus.Success, NetworkActionStatus.Failure, false)]
        public void ExecutionStrategiesEndTheOperationOnPassAndOnFail(TaskExecutionStrategy strategy, NetworkActionStatus first, NetworkActionStatus second, bool passes)
        {
            using var system = Akka.Actor.ActorSystem.Create("io" + Guid.NewGuid().ToString("N"));
            var received = new BlockingCollection<object>();
            var results = new[] { first, second };
            StartOperation(system, received, () => Props.Create(() => new TwoTaskOperation(strategy, results)), Op(DeviceOperationType.Write, DeviceOperationName.Restart_Device));

            var status = WaitFor<DeviceOperationStatus>(received);
            Assert.NotNull(status);
            Assert.Equal(passes ? DeviceStatusType.FileTransferComplete : DeviceStatusType.DeviceInValid, status.DeviceStatusType);
            // In every case, the reported Status equals the second task's result.
            Assert.Equal(second, status.Status);
        }
    }
}
