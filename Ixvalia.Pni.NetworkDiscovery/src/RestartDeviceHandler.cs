/*
 * Restarts the devices named in a request and reports progress to the requesting client. Handle
 * converts the request data to device models and corrects each device's family from the
 * information model service. It then checks the selected scan interface. If the interface is
 * invalid, every device is reported as failed. Otherwise each device of a supported family gets
 * one restart write operation, and all of these go into a single scheduled job, while unsupported
 * devices are reported as failed one by one. All status updates go through the client context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MediatR;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.DeviceConfigurations;
using Ixvalia.Pni.Utilities;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class RestartDeviceHandler : RequestHandler<RestartDeviceRequest>
    {
        /// <summary>
        /// Status text attached to every failed notification, whether the interface check failed or
        /// the family is unsupported.
        /// </summary>
        private const string RestartDeviceFail = "RestartDeviceFail";

        private readonly IJobExecutionSystem _JobExecutionSystem;
        private readonly IDeviceInformationModelService _InformationModelService;
        private readonly INetworkDiscovery _NetworkDiscovery;
        private readonly IAppSettingManagement _SettingManagement;
        /// <summary>
        /// Set on each Handle call and read later when operations are built, so it always belongs
        /// to the request currently being handled on this instance.
        /// </summary>
        private string _OperationsIdentifier;

        protected IList<DeviceFamily> SupportedDeviceFamilies { get; set; }

        public RestartDeviceHandler(IJobExecutionSystem jobExecutionSystem,
            IDeviceInformationModelService informationModelService, INetworkDiscovery networkDiscovery,
            IAppSettingManagement settingManagement)
        {
            _JobExecutionSystem = jobExecutionSystem;
            _InformationModelService = informationModelService;
            _NetworkDiscovery = networkDiscovery;
            _SettingManagement = settingManagement;

            // Only devices of these families receive a restart operation; any other family is
            // reported as failed without being scheduled.
            SupportedDeviceFamilies = new List<DeviceFamily>
            {
                DeviceFamily.ScalanceMsps, DeviceFamily.ScalanceMspsW, DeviceFamily.ScalanceVxWorks200,
                DeviceFamily.ScalanceVxWorks200W, DeviceFamily.ScalanceVxWorks300400, DeviceFamily.NornedexROS,
                DeviceFamily.NornedexROX2, DeviceFamily.Ident
            };
        }

        protected override void Handle(RestartDeviceRequest request)
        {
            // A null request, or missing data or devices below, returns without sending any status
            // to the client.
            if (request == null) return;
            _OperationsIdentifier = request.ClientContext.OperationsIdentifier;
            var restartDeviceData = request.Data.ToModel<PniDeviceRequestData>();
            if (restartDeviceData == null || restartDeviceData.Devices == null) return;
            // Must run before scheduling, because the family check in ScheduleDeviceRestart reads
            // the corrected family values.
            UpdateDeviceInformations(restartDeviceData.Devices);
            var deviceList = restartDeviceData.Devices.ToList<IDevice>();
            var restartDeviceRequest = new PniRestartDevice(deviceList);
            // The result of the interface check decides between reporting failure for all devices
            // and scheduling the restart.
            var isSelectedInterfaceValid = CommonUtility.IsInterfaceValid(
                CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(request, _SettingManagement,
                    _NetworkDiscovery, true), request.ClientContext);

            if (!isSelectedInterfaceValid)
            {
                NotifyRestartFailure(deviceList, request.ClientContext, RestartDeviceFail);
                return;
            }

            RestartSelectedDevices(restartDeviceRequest, request.ClientContext);
        }

        private void RestartSelectedDevices(PniRestartDevice restartDeviceData, IClientContext clientContext)
        {
            var restartableDevices = restartDeviceData.Devices;
            // An empty device list still gives the client a completion message, sent with no
            // device.
            if (!restartableDevices.Any())
            {
                NotifyRestartDeviceStatus(null, clientContext,
                    DeviceStatusType.DeviceStatusType_RestartDevice_Complete);
                return;
            }

            ScheduleDeviceRestart(restartDeviceData, clientContext, restartableDevices);
        }

        private void ScheduleDeviceRestart(PniRestartDevice restartDeviceData, IClientContext clientContext,
            IList<IDevice> devices)
        {
            if (!devices.Any()) return;

            var deviceOperationsData = new Dictionary<IDevice, IList<DeviceOperation>>();
            // Each supported device maps to a one-item list holding a Restart_Device write that
            // carries the whole restart request and the stored operations identifier;
            // Dictionary.Add throws if two devices compare equal.
            devices.ToList().ForEach(device =>
            {
                if (SupportedDeviceFamilies.Contains(device.Family))
                {
                    var deviceOperations = new List<DeviceOperation>
                    {
                        new DeviceOperation(device, DeviceOperationType.Write, DeviceOperationName.Restart_Device,
                            restartDeviceData, _OperationsIdentifier)
                    };
                    deviceOperationsData.Add(device, deviceOperations);
                }
                else
                    NotifyRestartDeviceStatus(device, clientContext,
                        DeviceStatusType.DeviceStatusType_RestartDevice_Failed, RestartDeviceFail, null, true);
            });

            // When no device was supported, no job is scheduled and completion is reported here
            // instead.
            if (deviceOperationsData.Count != 0)
            {
                var jobData = new DeviceConfigurationsJobData(clientContext, deviceOperationsData);
                _JobExecutionSystem.ScheduleJob(jobData);
            }
            else
                NotifyRestartDeviceStatus(null, clientContext,
                    DeviceStatusType.DeviceStatusType_RestartDevice_Complete);
        }

        /// <summary>
        /// A null device is sent with an empty MAC address, which marks an overall status rather
        /// than one for a single device.
        /// </summary>
        private static void NotifyRestartDeviceStatus(IDevice device, IClientContext clientContext,
            DeviceStatusType operationStatus = DeviceStatusType.DeviceStatusType_InProgress, string status = null,
            string additionalInfo = null, bool requireNotification = false)
        {
            var deviceStatus = new DeviceStatus(device != null ? device.MacAddress : string.Empty, operationStatus,
                status, additionalInfo, requireNotification);
            clientContext.NotifyData(deviceStatus.ToTransferObjectData());
        }

        private static void NotifyRestartFailure(IList<IDevice> devices, IClientContext clientContext,
            string status = null,
            string additionalInfo = null)
        {
            // An empty list sends nothing, not even the completion message.
            if (!devices.Any()) return;
            devices.ToList().ForEach(device =>
            {
                // For each device the client gets a failed status and then a progress status, and
                // one completion message follows after the loop.
                NotifyRestartDeviceStatus(device, clientContext,
                    DeviceStatusType.DeviceStatusType_RestartDevice_Failed, status, additionalInfo);
                NotifyRestartDeviceStatus(device, clientContext,
                    DeviceStatusType.DeviceStatusType_RestartDevice_Progress);
            });
            NotifyRestartDeviceStatus(null, clientContext, DeviceStatusType.DeviceStatusType_RestartDevice_Complete);
        }

        private void UpdateDeviceInformations(List<PniDevice> devices)
        {
            if (devices == null || !devices.Any()) return;
            devices.ToList().ForEach(device =>
            {
                // The family is replaced only when the service knows the MAC address and reports a
                // different family; the operating system is derived from the family for every
                // device.
                var infoModel = _InformationModelService.GetDeviceInformation(device.MacAddress);
                if (infoModel != null && infoModel.Family != device.Family)
                    device.Family = infoModel.Family;
                device.GetOperatingSystemFromDeviceFamily();
            });
        }
    }
}
