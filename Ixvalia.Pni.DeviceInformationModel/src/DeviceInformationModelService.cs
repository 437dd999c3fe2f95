/*
 * Keeps device information per MAC address and works out each device's family. Fixed type rules or
 * the static meta table are tried first. Otherwise a layer-3 read is sent as an update to a
 * background job. While one read is in flight, devices with the same type and id queue behind it.
 * When UpdateDeviceFamily reports the result, the queued devices get the same family. If the
 * result is CouldNotDetermine, the next queued device is sent instead. A shared in-flight list
 * drives IsInformationFetchInProgress and AllDevicesInformationFetched.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Utilities;

namespace Ixvalia.Pni.DeviceInformationModel
{
    using DeviceInformationModel = Ixvalia.Pni.Core.Interfaces.DeviceInformationModel;
    using LogScenarios = Ixvalia.Pni.Core.Interfaces.LogScenario;
    using LogScenarioEvents = Ixvalia.Pni.Core.Interfaces.LogScenarioEvent;

    public class DeviceInformationModelService : IDeviceInformationModelService
    {
        private IJobExecutionSystem _JobExecutionSystem;
        /// <summary>
        /// Devices whose layer-3 read is in flight. A device is added just before its read is sent
        /// and removed when its family is reported.
        /// </summary>
        private IList<IDevice> _RequestsWaitingForDeviceFamilyUpdate;
        /// <summary>
        /// Keyed by (DeviceType, DeviceId). Each entry holds devices waiting on an in-flight read
        /// for that key. The bool is false for a device not yet sent and true for a device whose
        /// read already came back undetermined.
        /// </summary>
        private IDictionary<(string, string), IList<(IDevice, bool)>> _DeviceInformationRequestsWaitingOnExistingRequest;
        /// <summary>
        /// Identifier of the background job. Every layer-3 read is sent as an update to this job.
        /// </summary>
        private string _JobIdentifier;
        private EventLogger _Log;

        /// <summary>
        /// Static, so every instance of the service shares one lock around the store.
        /// </summary>
        private static readonly object _StoreLock = new object();

        internal DeviceInformationStore _DeviceInformationStore { get; }

        internal DeviceInformationMeta _DeviceInformationMeta { get; }

        internal DeviceInformationRegEx _DeviceInformationRegEx { get; }

        public bool IsInformationFetchInProgress { get; private set; }

        public DeviceInformationModelService(IJobExecutionSystem jobExecutionSystem, ILoggerService loggerService)
        {
            _JobExecutionSystem = jobExecutionSystem;
            _DeviceInformationStore = new DeviceInformationStore();
            _Log = loggerService?.EventLogger?.ForClass<DeviceInformationModelService>()?.ForScenario(LogScenarios.General);

            // A failure in either meta load is logged and construction goes on, leaving that
            // property null.
            try
            {
                _DeviceInformationMeta = new DeviceInformationMeta();
            }
            catch(Exception ex)
            {
                _Log?.ErrorEvent(LogScenarioEvents.Fail, $"DeviceInformation static meta parse Error with exception: {{Exception}}", ex);
            }

            try
            {
                _DeviceInformationRegEx = new DeviceInformationRegEx();
            }
            catch (Exception ex)
            {
                _Log?.ErrorEvent(LogScenarioEvents.Fail, $"DeviceInformation Regular expression meta parse Error with exception: {{Exception}}", ex);
            }
            _RequestsWaitingForDeviceFamilyUpdate = new List<IDevice>();
            _DeviceInformationRequestsWaitingOnExistingRequest = new ConcurrentDictionary<(string, string), IList<(IDevice, bool)>>();
            // Scheduled last, after both collections exist, because the job data is handed this
            // instance.
            StartDeviceInformationBackGroundJob();
        }

        public event Action AllDevicesInformationFetched;

        private void StartDeviceInformationBackGroundJob()
        {
            var jobData = new DeviceInformationJobData(this);
            _JobIdentifier = jobData.Identifier;
            _JobExecutionSystem.ScheduleJob(jobData);
        }

        /// <summary>
        /// A type containing neither "SCALANCE" nor "INC" (case-sensitive) gets a fixed family
        /// without IO. "Ident" gives Others; "IE/PB LINK" matched case-insensitively gives
        /// IepbLink; anything else gives Any. For example, "IE/PB Link PN IO" lowercases to a
        /// string containing "ie/pb link", so it gets IepbLink.
        /// </summary>
        public void FetchScalenceDeviceFamilyInBackGround(IDevice device)
        {
            if (!device.DeviceType.Contains("SCALANCE") && !device.DeviceType.Contains("INC"))
            {
                if (device.DeviceType.Contains("Ident"))
                {
                    UpdateDeviceFamily(device.MacAddress, DeviceFamily.Others);
                    return;
                }
                if (device.DeviceType.ToLower().Contains("IE/PB LINK".ToLower()))
                {
                    UpdateDeviceFamily(device.MacAddress, DeviceFamily.IepbLink);
                    return;
                }
                UpdateDeviceFamily(device.MacAddress, DeviceFamily.Any);
                return;
            }

            DeviceOperationName operationName = DeviceOperationName.Layer3Request;
            // The read is registered for the SCALANCE operating system (DeviceOperationsMeta); a device found by ICMP has none yet.
            if (device is PniDevice pniDevice) pniDevice.OperatingSystem = DeviceOperatingSystem.SCALANCE_OS_EOS;
            FetchDeviceFamilyInBackGround(device, operationName);
        }

        /// <summary>
        /// The order matters. A meta hit wins outright. A device whose type and id match an
        /// in-flight read is queued before the zero-IP test, so it is never marked
        /// CouldNotDetermine for its own address.
        /// </summary>
        public void FetchDeviceFamilyInBackGround(IDevice device, DeviceOperationName operationName)
        {
            if(CheckWithMetaAndUpdateFamily(device))
            {
                return;
            }
            if (CheckForExistingDeviceFamilyRequests(device))
            {
                return;
            }
            if (CheckForZeroIpAddress(device))
            {
                return;
            }
            RequestDeviceFamilyThroughIO(device, operationName);
        }

        private void RequestDeviceFamilyThroughIO(IDevice device, DeviceOperationName operationName)
        {
            // Added before the job update so that the reply handling in
            // CheckAndProcessWaitingRequests can find it by MAC address.
            _RequestsWaitingForDeviceFamilyUpdate.Add(device);
            IsInformationFetchInProgress = true;
            DeviceOperation operation = new DeviceOperation(
                device, 
                DeviceOperationType.Read, 
                operationName, 
                null, 
                Guid.NewGuid().ToString());

            // The operation is attached to the background job scheduled in the constructor, not to
            // a new job.
            DeviceOperationUpdateJobData jobData = new DeviceOperationUpdateJobData(operation, _JobIdentifier);

            jobData.JobScenario = "DeviceInformationModel";
            // The device carries the same scenario string as the job data.
            device.Scenario = jobData.JobScenario;
            _Log?.DebugEvent(LogScenarioEvents.Success, "Updating Device Information of {Device} through {Reason}", device.MacAddress, "Layer3 IO");
            _JobExecutionSystem.UpdateJob(jobData);
        }

        private bool CheckForZeroIpAddress(IDevice device)
        {
            if (device.IpConfiguration.IpAddress.Equals("0.0.0.0"))
            {
                _Log?.DebugEvent(LogScenarioEvents.Success, "Cannot send Device Information request of {Device} through Layer3 IO because of Invalid Ip", device.MacAddress);
                UpdateDeviceFamily(device.MacAddress, DeviceFamily.CouldNotDetermine);
                return true;
            }
            return false;
        }

        private bool CheckWithMetaAndUpdateFamily(IDevice device)
        {
            // The family is looked up by both type and id. CouldNotDetermine means no entry, which
            // lets the caller go on to the next check.
            var deviceFamily = _DeviceInformationMeta.GetDeviceFamily(device.DeviceType, device.DeviceId);
            if (!deviceFamily.Equals(DeviceFamily.CouldNotDetermine))
            {
                _Log?.DebugEvent(LogScenarioEvents.Success, "Updating Device Information of {Device} through {Reason}", device.MacAddress, "Static Meta");
                UpdateDeviceFamily(device.MacAddress, deviceFamily);
                return true;
            }
            return false;
        }

        private bool CheckWithRegExAndUpdateFamily(IDevice device)
        {
            var deviceFamily = _DeviceInformationRegEx.GetDeviceFamily(device.DeviceType);
            if (!deviceFamily.Equals(DeviceFamily.CouldNotDetermine))
            {
                _Log?.DebugEvent(LogScenarioEvents.Success, "Updating Device Information of {Device} through {Reason}", device.MacAddress, "Regular Expression Meta");
                UpdateDeviceFamily(device.MacAddress, deviceFamily);
                return true;
            }
            return false;
        }

        private bool CheckForExistingDeviceFamilyRequests(IDevice device)
        {
            var requestedDeviceType = device?.DeviceType;
            var requestedDeviceId = device?.DeviceId;
            // Matches only when both DeviceType and DeviceId equal those of some in-flight device.
            // The MAC address plays no part here.
            if(_RequestsWaitingForDeviceFamilyUpdate.Any(x => ((x.DeviceType.Equals(requestedDeviceType)) && (x.DeviceId.Equals(requestedDeviceId)))))
            {
                // The first waiting device for a key creates its list. Later ones are appended.
                // Both are marked false, meaning not yet sent.
                if(!_DeviceInformationRequestsWaitingOnExistingRequest.Keys.Contains((requestedDeviceType, requestedDeviceId)))
                {
                    _Log?.DebugEvent(LogScenarioEvents.Success, "Adding {Device} IO request to existing Requests Queue", device.MacAddress);
                    _DeviceInformationRequestsWaitingOnExistingRequest.Add((requestedDeviceType, requestedDeviceId), new List<(IDevice, bool)> { (device, false) });
                }
                else
                {
                    var deviceWaitingRequests = _DeviceInformationRequestsWaitingOnExistingRequest[(requestedDeviceType, requestedDeviceId)];
                    _Log?.DebugEvent(LogScenarioEvents.Success, "Created new IO request Queue for {Device}", device?.MacAddress);
                    deviceWaitingRequests.Add((device, false));
                }
                return true;
            }
            return false;
        }
        public void UpdateDeviceInformationFamilyMeta(string deviceType, string deviceId, DeviceFamily deviceFamily)
        {
            _DeviceInformationMeta.Add(deviceType, deviceId, deviceFamily);
        }

        /// <summary>
        /// The lock covers the whole update, including queue processing and the updates of every
        /// queued device.
        /// </summary>
        public void UpdateDeviceFamily(string macAddress, DeviceFamily deviceFamily)
        {
            lock (_StoreLock)
            {
                UpdateDeviceFamilyInternal(macAddress, deviceFamily);
            }
            
        }

        /// <summary>
        /// An entry for macAddress must already be in the store, for example through
        /// AddDeviceInformation. The lookup returns null otherwise, and the next line uses the
        /// result.
        /// </summary>
        private void UpdateDeviceFamilyInternal(string macAddress, DeviceFamily deviceFamily, bool shouldCheckExistingRequests = true)
        {
            var deviceInformation = _DeviceInformationStore.GetDeviceInformation(macAddress);
            deviceInformation.Family = deviceFamily;
            // The sub-family comes from meta, using the type and id stored for this MAC, not the
            // ones of the device that was sent.
            deviceInformation.SubFamily = _DeviceInformationMeta.GetDeviceSubFamily(deviceInformation.DeviceType, deviceInformation.DeviceId);
            // Set to IoFetched whatever the source of the family, including meta hits and the
            // fixed type rules.
            deviceInformation.State = DeviceInformationFetchState.IoFetched;

            // Writing the family back into meta lets later lookups for this type and id resolve in
            // CheckWithMetaAndUpdateFamily without IO.
            _DeviceInformationMeta.Add(deviceInformation.DeviceType, deviceInformation.DeviceId, deviceFamily);
            _DeviceInformationStore.UpdateDeviceInformation(deviceInformation);
            _Log?.DebugEvent(LogScenarioEvents.Success, "Updated Device Information Meta for {Device}: {Family} with type {Type}", macAddress, deviceInformation.Family, deviceInformation.DeviceType);
            
            // Passed as false for queued devices, so updating them does not re-enter queue
            // processing.
            if (shouldCheckExistingRequests)
            {
                CheckAndProcessWaitingRequests(deviceInformation.DeviceType, deviceInformation.DeviceId, deviceFamily, deviceInformation.MacAddress);
            }

        }

        private void CheckAndProcessWaitingRequests(string deviceType, string deviceId, DeviceFamily deviceFamily, string deviceMacAddress)
        {
            // Null when the family was set without an IO read, for example from meta or the fixed
            // rules. The later Remove then changes nothing.
            var currentDevice = _RequestsWaitingForDeviceFamilyUpdate.FirstOrDefault(x => x.MacAddress.Equals(deviceMacAddress));
            // A trace with A in flight and B queued under the same key. If A returns Any, B also
            // gets Any, the key is dropped and A is removed. If A returns CouldNotDetermine, B is
            // sent and A is kept as a true entry. When B then comes back, both A and B get B's
            // result.
            if (_DeviceInformationRequestsWaitingOnExistingRequest.TryGetValue((deviceType, deviceId), out IList<(IDevice, bool)> waitingRequests))
            {
                if (CheckAndSendRequestForNextWaitingRequest(deviceFamily, waitingRequests, currentDevice))
                {
                    return;
                }
                if (waitingRequests != null)
                {
                    foreach ((IDevice, bool) waitingRequest in waitingRequests)
                    {
                        UpdateDeviceFamilyInternal(waitingRequest.Item1.MacAddress, deviceFamily, false);
                        _Log?.DebugEvent(LogScenarioEvents.Success, "Updated Device Information Meta {Family} for {Device} in Queue with type {Type}", deviceFamily, waitingRequest.Item1.MacAddress, deviceType);
                    }
                }

                _DeviceInformationRequestsWaitingOnExistingRequest.Remove((deviceType, deviceId));
            }
            // The event fires on any family update that leaves this list empty, including updates
            // that needed no IO.
            _RequestsWaitingForDeviceFamilyUpdate.Remove(currentDevice);
            if (_RequestsWaitingForDeviceFamilyUpdate.Count == 0)
            {
                // With nothing in flight, any leftover queues are dropped.
                _DeviceInformationRequestsWaitingOnExistingRequest.Clear();
                IsInformationFetchInProgress = false;
                _Log?.DebugEvent(LogScenarioEvents.Success, "All Devices Device information fetched");
                AllDevicesInformationFetched?.Invoke();
            }

        }

        /// <summary>
        /// Acts only when the result is CouldNotDetermine and devices are queued. The failed device
        /// is stored as true so it is not sent again. It is also dropped from the in-flight list,
        /// because the next false entry is sent in its place.
        /// </summary>
        private bool CheckAndSendRequestForNextWaitingRequest(DeviceFamily deviceFamily, IList<(IDevice, bool)> waitingRequests, IDevice currentDevice)
        {
            if (waitingRequests != null && waitingRequests.Count > 0 && deviceFamily.Equals(DeviceFamily.CouldNotDetermine))
            {
                waitingRequests.Add((currentDevice, true));
                var newWaitingRequests = waitingRequests.Where(x => x.Item2.Equals(false)).ToList();
                // Every queued device has already been tried, so the caller hands them all the
                // undetermined family.
                if (newWaitingRequests.Count == 0)
                {
                    return false;
                }
                waitingRequests.Remove(newWaitingRequests[0]);
                _RequestsWaitingForDeviceFamilyUpdate.Remove(currentDevice);
                _Log?.DebugEvent(LogScenarioEvents.Success, "As Device family coud not determine, Sending Request for second in Queue {Device} with type {Type}", newWaitingRequests[0].Item1.MacAddress, newWaitingRequests[0].Item1.DeviceType);

                RequestDeviceFamilyThroughIO(newWaitingRequests[0].Item1, DeviceOperationName.Layer3Request);
                return true;
                
            }
            return false;
        }

        /// <summary>
        /// Without overRideExisting, an existing entry for the MAC is returned unchanged and the
        /// argument is not stored.
        /// </summary>
        public DeviceInformationModel AddDeviceInformation(DeviceInformationModel deviceInformation, bool overRideExisting = false)
        {
            lock (_StoreLock)
            {
                return _DeviceInformationStore.AddDeviceInformation(deviceInformation, overRideExisting);
            }

        }

        public void ClearAllDeviceInformation()
        {
            lock (_StoreLock)
            {
                _Log?.WarningEvent(LogScenarioEvents.Success, "Clearing all existing Device Information Data");
                _DeviceInformationStore.ClearAllDeviceInformationData();
            }

        }

        public DeviceInformationModel GetDeviceInformation(string macAddress)
        {
            lock (_StoreLock)
            {
                _Log?.VerboseEvent(LogScenarioEvents.Success, "Get request for device information of {Device}", macAddress);
                return _DeviceInformationStore.GetDeviceInformation(macAddress);
            }
        }
    }

    /// <summary>
    /// Maps each family to one regular expression for the device type.
    /// </summary>
    internal class DeviceInformationRegEx
    {
        private readonly IDictionary<DeviceFamily, string> _DeviceInformationRegExCache;

        public DeviceInformationRegEx()
        {
            _DeviceInformationRegExCache = new ConcurrentDictionary<DeviceFamily, string>();
            ParseRegExData();
        }

        private void ParseRegExData()
        {
            // The directory is relative to the working directory. All JSON files in it are read.
            var deviceInformationObjects = JsonUtility.ReadJsonFiles<DeviceInformationRegExJsonData>(System.IO.Path.Combine("..", "Meta", "DeviceInformation", "Expressions"));
            ParseRegExJsonData(deviceInformationObjects);
        }

        private void ParseRegExJsonData(List<DeviceInformationRegExJsonData> deviceInformationObjects)
        {
            foreach (var deviceInformationObject in deviceInformationObjects)
            {
                foreach (var regExpression in deviceInformationObject.DeviceInformationModelRegEx)
                {
                    var deviceFamily = DeviceUtility.ParseDeviceFamily(regExpression.DeviceFamily);
                    // If a family appears more than once, the last pattern read replaces the
                    // earlier ones.
                    if (_DeviceInformationRegExCache.ContainsKey(deviceFamily))
                    {
                        _DeviceInformationRegExCache.Remove(deviceFamily);
                    }
                    _DeviceInformationRegExCache.Add(deviceFamily, regExpression.RegularExpression);
                }
            }
        }

        /// <summary>
        /// Returns the first family whose pattern matches. When several patterns match, the result
        /// depends on the dictionary's enumeration order.
        /// </summary>
        public DeviceFamily GetDeviceFamily(string deviceType)
        {
            
            foreach (var cache in _DeviceInformationRegExCache)
            {
                if (Regex.IsMatch(deviceType, cache.Value))
                {
                    return cache.Key;
                }
            }
            return DeviceFamily.CouldNotDetermine;

        }
    }

    /// <summary>
    /// Device information keyed by MAC address. The service wraps every public access in its store
    /// lock.
    /// </summary>
    internal class DeviceInformationStore
    {
        public DeviceInformationStore()
        {
            _DeviceCahe = new ConcurrentDictionary<string, DeviceInformationModel>();
        }

        public void ClearAllDeviceInformationData()
        {
            _DeviceCahe.Clear();
        }

        internal IDictionary<string, DeviceInformationModel> _DeviceCahe { get; }

        public DeviceInformationModel AddDeviceInformation(DeviceInformationModel deviceInformation, bool overRideExisting = false)
        {
            _DeviceCahe.TryGetValue(deviceInformation.MacAddress, out DeviceInformationModel existingDevice);
            if(existingDevice != null )
            {
                if (overRideExisting)
                {
                    _DeviceCahe.Remove(deviceInformation.MacAddress);
                }
                else
                {
                    return existingDevice;
                }
            }
            _DeviceCahe.Add(deviceInformation.MacAddress, deviceInformation);
            return deviceInformation;
        }

        /// <summary>
        /// Only replaces an entry that already exists. An unknown MAC is ignored.
        /// </summary>
        public void UpdateDeviceInformation(DeviceInformationModel deviceInformation)
        {
            _DeviceCahe.TryGetValue(deviceInformation.MacAddress, out DeviceInformationModel existingDevice);
            if (existingDevice != null)
            {
                _DeviceCahe[deviceInformation.MacAddress] = deviceInformation;
            }
        }
        public DeviceInformationModel GetDeviceInformation(string macAddress)
        {
            // Returns null when the MAC has no entry.
            _DeviceCahe.TryGetValue(macAddress, out DeviceInformationModel deviceInformation);
            return deviceInformation;
        }
    }
}
