/*
 * Runs device operations in batches. The job data supplies a map from device to its operation
 * list; each batch is a slice of that map. Each device in the slice gets its own device actor, and
 * the job tracks completion per device. Status messages go through a notifier actor to the client.
 * When a batch's last device completes, the next batch starts. When no batch remains, or the job
 * is cancelled, the notifier gets an all-completed status and the parent gets CompleteJob.
 */
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class DeviceConfigurationsJobActor : BatchJobActor
    {
        public const string Name = nameof(DeviceConfigurationsJobActor);
        /// <summary>
        /// Per-batch completion flags keyed by device MAC address: false while running and true
        /// once the device reports completion. Cleared whenever a batch is prepared.
        /// </summary>
        private readonly IDictionary<string, bool> _DeviceOperationsStatus;
        private IDictionary<IDevice, IList<DeviceOperation>> _CurrentDeviceOperations;
        private IDictionary<IDevice, IList<DeviceOperation>> _TotalDeviceOperations;
        /// <summary>
        /// One notifier per job, created in TransformJobData; every status the job forwards goes
        /// through it to the client.
        /// </summary>
        private IActorRef _Notifier;

        public DeviceConfigurationsJobActor()
        {
            _Log = _Log?.ForClass<DeviceConfigurationsJobActor>();

            _DeviceOperationsStatus = new Dictionary<string, bool>();
        }

        #region Protected

        protected override void UpdateJobData(JobData jobData)
        {
        }

        protected override void TransformJobData(JobData jobData)
        {
            if (jobData is null) return;

            // Narrows the logger to this client's session and the job scenario, so later entries
            // from this job carry both.
            _Log = _Log.ForSession(jobData.ClientContext?.OperationsIdentifier).ForScenario(jobData.JobScenario);
            JobScenario = jobData.JobScenario;
            _TotalDeviceOperations = (jobData as DeviceConfigurationsJobData)?.DeviceOperationsData;
            JobIdentifier = jobData.Identifier;

            _Notifier = GlobalActorsStage.CreateActor<DeviceConfigurationsNotifierActor>(Context,
                () => new DeviceConfigurationsNotifierActor(jobData.ClientContext), $"DeviceConfigurationsNotifierActor:{Guid.NewGuid()}");

            _Log?.DebugEvent(LogScenarioEvent.NotApplicable, "Created Notifier Actor {ActorName}", _Notifier?.Path.Name);
            // A null or empty operations map still completes the job, so the client and the parent
            // are always told that the job has finished.
            if (!(_TotalDeviceOperations?.Count > 0))
            {
                _Log?.WarningEvent(LogScenarioEvent.Finished, "No Operations, Completing Job {Identifier}", jobData.Identifier);
                NotifyAllOperationsComplete();
                return;
            }

            // Counts devices (map entries), not individual operations, so batching and progress
            // counts are per device.
            TotalOperationsPresent = _TotalDeviceOperations.Count;
            // The returned flag is not used here; this call only selects the first slice.
            CheckAndPrepareNextBatch();
        }
        protected override bool CheckAndPrepareNextBatch()
        {
            _CurrentDeviceOperations?.Clear();
            _DeviceOperationsStatus?.Clear();
            // Returns 0 once every device has been handled, which ends the batching.
            var count = CheckAndGetNextBatchSize();

            if (count.Equals(0))
            {
                _Log?.DebugEvent(LogScenarioEvent.NotApplicable, "No further bacthes present");
                return false;
            }
            // A batch covering the whole map reuses the total map itself rather than copying it.
            if (TotalOperationsPresent.Equals(count))
            {
                _CurrentDeviceOperations = _TotalDeviceOperations;
                _Log?.InfoEvent(LogScenarioEvent.NotApplicable, "Considering all operations for the Batch");
            }
            else
            {
                // Takes the next slice in enumeration order. With 10 devices, 4 finished and a
                // batch size of 3, it takes entries 5 to 7, which the log shows as "5 to 7".
                _CurrentDeviceOperations = _TotalDeviceOperations.Skip(TotalOperationsFinished).Take(count).ToDictionary(x => x.Key, y => y.Value);
                _Log?.InfoEvent(LogScenarioEvent.NotApplicable, "Considering {StartIndex} to {EndIndex} from Total elements for Current Batch", TotalOperationsFinished + 1, TotalOperationsFinished + count);
            }

            return true;

        }
        protected override void StartProcessing()
        {
            // The number is incremented before logging, so the first batch logs as batch 1.
            CurrentBatchNumber++;
            _Log?.InfoEvent(LogScenarioEvent.Started, "Batch {BatchNumber} with {Count} Elements", CurrentBatchNumber, _CurrentDeviceOperations?.Count);
            // A job without operations was already completed in TransformJobData.
            if (!(_CurrentDeviceOperations?.Count > 0))
                return;
            // The behaviour switches before any device actor is told to start, so replies from
            // device actors are handled by the status handlers.
            Become(ReceiveDeviceStatuses);

            foreach (var item in _CurrentDeviceOperations)
            {
                var deviceActor = Context.CreateDeviceActor(item.Key);
                item.Key.Scenario = JobScenario; 
                // Dictionary.Add throws if two devices in a batch share a MAC address.
                _DeviceOperationsStatus.Add(item.Key.MacAddress, false);

                _Log?.DebugEvent(LogScenarioEvent.NotApplicable, "Created Device Actor {Actor}", deviceActor.Path.Name);

                deviceActor.Tell(new PerformOperations(item.Value));
               
            }
        }

        private void ReceiveDeviceStatuses()
        {
            Receive<CancelJob>((msg) =>
            {
                LogMessageReceived<CancelJob>();
                // The empty behaviour drops every later message, so statuses arriving after a
                // cancel are not forwarded and cannot finish a batch.
                Become(() => { });
                NotifyAllOperationsComplete();
            });
            Receive<DeviceTaskStatus>((msg) =>
            {
                LogMessageReceived<DeviceTaskStatus>();
                HandleDeviceTaskStatus(msg);
            });
            Receive<DeviceStatus>((msg) =>
            {
                LogMessageReceived<DeviceStatus>();
                HandleDeviceStatus(msg);
            });
            Receive<DeviceOperationsCompleted>(msg =>
            {
                LogMessageReceived<DeviceOperationsCompleted>();
                HandleDeviceOperationCompleted(msg.Identifier);
            });
        }

        private void HandleDeviceStatus(DeviceStatus status)
        {
            _Log?.DebugEvent(LogScenarioEvent.NotApplicable, "Received status {status} for {Device}", status.Status, status.DeviceIdentifier);
            _Notifier?.Tell(status);
        }

        private void HandleDeviceOperationCompleted(string identifier)
        {
            // The identifier is matched against MAC addresses. An unknown identifier is not
            // forwarded, but it still triggers the all-done check below.
            if (_DeviceOperationsStatus.ContainsKey(identifier))
            {
                _DeviceOperationsStatus[identifier] = true;
                _Log?.InfoEvent(LogScenarioEvent.Processing, "for {Device}", identifier);
                _Notifier?.Tell(new DeviceStatus(identifier, DeviceStatusType.DeviceCompleted, string.Empty, string.Empty));
            }

            // Finishes the batch only when no device still has a false flag. With three devices,
            // the third completion flips the last flag and calls FinishProcessing.
            if (!_DeviceOperationsStatus.Values.Any(x => x.Equals(false)))
                FinishProcessing(true);
        }

        protected override void FinishProcessing(bool executeStash)
        {
            // Counts the whole batch as finished.
            TotalOperationsFinished += _CurrentDeviceOperations.Count;
            _Log?.InfoEvent(LogScenarioEvent.Completed, "Batch {BatchNumber} with {Count} remiaining Operations", CurrentBatchNumber, RemainingOperationsPresent);
            if (CheckAndPrepareNextBatch())
            {
                // Waits before the next batch, then starts it directly from here.
                WaitBeforeNextBatch();
                StartProcessing();
                return;
            }

            NotifyAllOperationsComplete();
        }

        private void NotifyAllOperationsComplete()
        {
            _Log?.InfoEvent(LogScenarioEvent.Finished, string.Empty);
            // The device identifier is null because this status describes the whole job, not one
            // device.
            _Notifier?.Tell(new DeviceStatus(null, DeviceStatusType.AllOperationsCompleted, string.Empty, string.Empty), Self);
            Context.Parent.Tell(new CompleteJob(JobIdentifier));
        }

        /// <summary>
        /// Virtual, so subclasses can handle task statuses differently; by default it unwraps the
        /// inner device status and forwards it like any other.
        /// </summary>
        protected virtual void HandleDeviceTaskStatus(DeviceTaskStatus deviceStatus)
        {
            HandleDeviceStatus(deviceStatus.Status);
        }



        #endregion
    }
}
