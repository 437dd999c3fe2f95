/*
 * Queues device operations and drains them into per-operation actors. It then tracks each
 * in-flight request until its status comes back and records any detected device family in the
 * device information service. Before each operation starts, its device is registered with the
 * service. Later, a family-query result looked up by IP address updates that device's family by
 * MAC address. The service must be supplied first, through UpdateServices before start or through
 * TransformJobData, because both StartProcessing and UpdateDeviceFamily call it.
 */
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;

namespace Ixvalia.Pni.DeviceInformationModel
{
    public class DeviceInformationBackGroundJobActor : JobActor
    {
        public const string Name = "DeviceInformationBackgroundJobActor";

        #region DeviceInformation

        #region Private members

        private IDeviceInformationModelService _DeviceInformationModelService;

        /// <summary>
        /// Operations waiting to be started. UpdateJobData fills it and StartProcessing empties it.
        /// </summary>
        private ConcurrentQueue<DeviceOperation> _DeviceRequestsQueue;

        /// <summary>
        /// Operations sent to an operation actor and still awaiting a DeviceOperationStatus. They
        /// are matched later by device IP address.
        /// </summary>
        private IList<DeviceOperation> _CurrentRequests;
        #endregion

        public DeviceInformationBackGroundJobActor()
        {
            _DeviceRequestsQueue = new ConcurrentQueue<DeviceOperation>();
            _CurrentRequests = new List<DeviceOperation>();
        }

        #endregion

        protected override void NotStartedState()
        {
            base.NotStartedState();
            Receive<UpdateServices>(msg =>
            {
                LogMessageReceived<UpdateServices>();
                _DeviceInformationModelService = msg.DeviceInformationModelService;
            });
        }

        protected override void StartedState()
        {
            base.StartedState();
            Receive<DeviceOperationStatus>(msg =>
            {
                LogMessageReceived<DeviceOperationStatus>();
                HandleOperationSatus(msg);
            });
        }

        /// <summary>
        /// Replaces the service only when the job data carries a non-null one, so an earlier
        /// UpdateServices value survives.
        /// </summary>
        protected override void TransformJobData(JobData jobData)
        {
            var data = jobData as DeviceInformationJobData;
            if (data?.DeviceInformationService != null)
            {
                _DeviceInformationModelService = data.DeviceInformationService;
            }
        }

        #region Private Member Functions

        /// <summary>
        /// Set while StartProcessing drains the queue, so UpdateJobData does not start a second
        /// drain.
        /// </summary>
        private bool _SendingRequestInProgress;
        protected override void StartProcessing()
        {
            while (_DeviceRequestsQueue?.Count > 0)
            {
                _SendingRequestInProgress = true;

                if (_DeviceRequestsQueue.TryDequeue(out var operation))
                {
                    IActorRef operationActor = DeviceOperationActorFactory.GetOperationActor(Context, operation);
                    // Initialization is told before start. Messages from one sender to one actor
                    // keep their order, so the actor is set up before it executes.
                    operationActor.Tell(new InitializeDeviceOperation(operation));
                    operationActor.Tell(new StartOperationExecution());
                    operation.State = DeviceOperationState.InProgress;
                    _CurrentRequests.Add(operation);

                    // Registers the device with its MAC, IP, type, id and current family before
                    // any result arrives, so a later UpdateDeviceFamily has an entry keyed by MAC.
                    var deviceInformation = new Ixvalia.Pni.Core.Interfaces.DeviceInformationModel(operation.Device.MacAddress, operation.Device.IpConfiguration.IpAddress, operation.Device.DeviceType, operation.Device.DeviceId, operation.Device.Family);
                    _DeviceInformationModelService.AddDeviceInformation(deviceInformation, false);
                }

            }

            _SendingRequestInProgress = false;
        }

        protected override void UpdateJobData(JobData jobData)
        {
            var deviceOperationJobData = jobData as DeviceOperationUpdateJobData;
            if (deviceOperationJobData?.OperationData != null)
            {
                _DeviceRequestsQueue.Enqueue(deviceOperationJobData.OperationData);

                // Only enqueues while a drain is running. The running loop picks up the new item
                // because it rechecks Count.
                if (!_SendingRequestInProgress)
                    StartProcessing();
            }

        }



        private void HandleOperationSatus(DeviceOperationStatus status)
        {
            var result = status.ResultData as IOActionResultData;
            // Matches in-flight requests by comparing the device IP address with the result's
            // DeviceIdentifier. Only the first match is handled and removed.
            var matchingList = _CurrentRequests.Where(x => x.Device.IpConfiguration.IpAddress.Equals(status.ResultData.DeviceIdentifier)).ToList();

            if (matchingList.Count > 0)
            {
                if (CheckForGetDeviceFamilyRequest(result))
                {
                    UpdateDeviceFamily(result, matchingList[0].Device.MacAddress);
                    ConsoleLogger.Log("Device Family Updated for " + matchingList[0].Device.MacAddress);
                }

                // Removed whether or not the result was a family query, so each status closes one
                // request.
                _CurrentRequests.Remove(matchingList[0]);
            }
        }


        /// <summary>
        /// Compares the result's action name with the two family-query IOActionName constants.
        /// </summary>
        private static bool CheckForGetDeviceFamilyRequest(IOActionResultData ioActionData)
        {
            var deviceActions = new List<string>
                {GetScalenceDeviceFamilySnmpTaskActor.IOActionName, GetNornedexDeviceFamilySnmpTaskActor.IOActionName};
            return deviceActions.Contains(ioActionData.ActionName);
        }

        /// <summary>
        /// Any failed, missing or unparsable result stores CouldNotDetermine, so the family is
        /// always overwritten once a query answers.
        /// </summary>
        private void UpdateDeviceFamily(IOActionResultData ioActionData, string macAddress)
        {
            DeviceFamily deviceFamily = DeviceFamily.CouldNotDetermine;
            if (ioActionData != null)
            {
                if (ioActionData.Status.Equals(NetworkActionStatus.Succeeded))
                {
                    var dataObject = new DeviceFamilyIOOperationData();
                    dataObject.LoadActionParameters(ioActionData.Data);
                    deviceFamily = dataObject.DeviceFamily;
                }
            }

            _DeviceInformationModelService.UpdateDeviceFamily(macAddress, deviceFamily);
        }

        /// <summary>
        /// Does nothing on finish. Queued and in-flight requests are kept.
        /// </summary>
        protected override void FinishProcessing(bool executeStash)
        {
        }
        #endregion
    }
}
