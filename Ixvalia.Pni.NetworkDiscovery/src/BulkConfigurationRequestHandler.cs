using MediatR;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.NetworkDiscovery.Utils;
using Ixvalia.Pni.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// Configures the selected devices in one request: DCP and RCDP devices through the discovery's operating
    /// units, the devices the IO layer configures through an IOBulkConfigurationHandler. Each device's statuses go
    /// to the client, and the client is registered for the progress of the IO operations until the job ends.
    /// </summary>
    public class BulkConfigurationRequestHandler : RequestHandler<BulkConfigurationRequest>
    {
        private readonly INetworkDiscovery _NetworkDiscovery;
        private readonly IIOService _IoService;
        private readonly IAppSettingManagement _SettingManagement;
        private readonly IDeviceConfigruationsStatusService _StatusService;
        private readonly EventLogger _Log;
        private readonly IDictionary<string, DeviceConfigurationsActionData> _DeviceConfigurationsDataCache;
        private BulkConfigurationRequest _Request;
        private IOBulkConfigurationHandler _IOBulkConfigurationHandler;

        /// <summary>
        /// The DCP/RCDP part and the IO part of the job; the job ends when both have ended.
        /// </summary>
        private int _PendingParts = 2;

        /// <summary>
        /// The control operation of each operation a DCP or RCDP device carries out.
        /// </summary>
        private static readonly IDictionary<Operations, ControlOperations> _ControlOperations = new Dictionary<Operations, ControlOperations>
        {
            { Operations.SetIp, ControlOperations.SetIp },
            { Operations.SetDhcpParameters, ControlOperations.SetDhcpParameters },
            { Operations.SetProfinetName, ControlOperations.SetName },
            { Operations.SetImData, ControlOperations.SetImData },
            { Operations.SetProfiBus, ControlOperations.SetProfibusParameters },
            { Operations.ResetToFactory, ControlOperations.ResetToFactory },
            { Operations.StartFlashLed, ControlOperations.StartFlashLed },
            { Operations.StopFlashLed, ControlOperations.StopFlashLed },
            { Operations.ResetToProfinetDefault, ControlOperations.ResetToProfinetDefault },
            { Operations.ReadImData, ControlOperations.ReadImData },
            { Operations.GetProfibusParameters, ControlOperations.GetProfibusParameters },
            { Operations.GetDhcpParameters, ControlOperations.GetDhcpParameters }
        };

        public BulkConfigurationRequestHandler(INetworkDiscovery networkDiscovery, IIOService ioService, IAppSettingManagement settingManagement,
            IDeviceConfigruationsStatusService statusService, ILoggerService loggerService)
        {
            _NetworkDiscovery = networkDiscovery;
            _IoService = ioService;
            _SettingManagement = settingManagement;
            _StatusService = statusService;
            _Log = loggerService?.EventLogger;
            _DeviceConfigurationsDataCache = new ConcurrentDictionary<string, DeviceConfigurationsActionData>();
        }

        /// <summary>
        /// Per device, each operation its protocol, family and sub family allow is taken into the device's new
        /// record from ChangedData; the name of station and the client id are numbered by the device's place in the
        /// list. A refused operation is reported and left out.
        /// </summary>
        protected override void Handle(BulkConfigurationRequest request)
        {
            _Request = request;
            var data = request.Data.ToModel<PniBulkDeviceConfiguration>();
            var operationsIdentifier = request.ClientContext.OperationsIdentifier;
            var selectedInterface = CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(request, _SettingManagement, _NetworkDiscovery);
            if (selectedInterface is null || data?.ChangedDeviceList is null)
            {
                return;
            }

            var operations = data.OperationsList.GetList();
            _StatusService.RegisterClientContext(operationsIdentifier, request.ClientContext, data.ChangedDeviceList.Length * operations.Count, string.Empty);
            _IOBulkConfigurationHandler = new IOBulkConfigurationHandler(_IoService, StatusHandler, OperationStatusHandler, IOActionType.Set,
                (RequestPriorityType.Foreground, RequestPriorityValue.High), _DeviceConfigurationsDataCache, _Log, operationsIdentifier);
            var pcapDevices = new List<Tuple<IDiscoveryDevice, ControlOperations>>();
            for (var i = 0; i < data.ChangedDeviceList.Length; i++)
            {
                var device = data.ChangedDeviceList[i];
                var protocol = Extensions.GetProtocolType(device.ScanProtocol);
                var configuration = new DeviceConfigurationsActionData { CurrentDeviceData = device, NewConfigurationData = device.Clone() };
                var deviceOperations = Operations.None;
                foreach (var operation in operations)
                {
                    var applicability = DeviceOperationApplicability.Get(protocol, operation, device.DeviceFamily, device.DeviceSubFamily);
                    if (applicability != OperationStatus.Supported)
                    {
                        OperationStatusHandler(device, operation, applicability, false);
                        continue;
                    }

                    DeviceConfigurationUtility.UpdateConfigurationOnCurrentDevice(operation,
                        new DeviceConfigurationsActionData { CurrentDeviceData = configuration.NewConfigurationData, NewConfigurationData = data.ChangedData });
                    deviceOperations |= operation;
                }

                var newDevice = configuration.NewConfigurationData;
                if (deviceOperations.HasFlag(Operations.ProfinetName) && data.SelectedProfinetNameIdentifer != SelectedProfinetNameIdentifer.None)
                {
                    newDevice.NameOfStation += data.SelectedProfinetNameIdentifer == SelectedProfinetNameIdentifer.Sequence
                        ? data.SeqeunceStartIdentifier + i : newDevice.IpAddress.GetAddressBytes()[3];
                }

                if (deviceOperations.HasFlag(Operations.DHCPConfiguration))
                {
                    newDevice.ClientId += data.ClientIdSequenceNo + i;
                }

                _DeviceConfigurationsDataCache[device.MacAddress.ToString()] = configuration;
                // A DCP or RCDP device whose operations the IO layer does not all take runs them in its operating unit.
                if (!_IOBulkConfigurationHandler.CheckAndAddIOLayerActionNeededDevice(newDevice, device, deviceOperations)
                    && protocol is IxvaliaProtocolType.Dcp or IxvaliaProtocolType.Rcdp)
                {
                    pcapDevices.Add(new(newDevice.GetDiscoveryDevice(), _ControlOperations.Where(x => deviceOperations.HasFlag(x.Key))
                        .Aggregate(ControlOperations.None, (all, x) => all | x.Value)));
                }
            }

            _IOBulkConfigurationHandler.DeviceConfigurationManager.AllOperationsCompleted += PartCompleted;
            _IOBulkConfigurationHandler.Execute();
            if (!_IOBulkConfigurationHandler.IOActionsNeeded || !_IoService.IsIOLayerInitialized)
            {
                PartCompleted();
            }

            if (pcapDevices.Count > 0)
            {
                _NetworkDiscovery.DoOperationsAsync(selectedInterface, new BulkConfigurationResultDelegate(StatusHandler), pcapDevices, operationsIdentifier);
            }
            else
            {
                PartCompleted();
            }
        }

        /// <summary>
        /// A status of a device, from its DCP/RCDP operating unit or from the IO layer, goes to the client. The end
        /// of a device's IP set brings its current record to the new address and releases its operations that
        /// wait for it; the end of all operating units (no device), or their end when the discovery's capture falls
        /// idle (RCDP units stay registered), ends that part of the job.
        /// </summary>
        private void StatusHandler(OverallStatus status, IDiscoveryDevice device, string channel, string description)
        {
            if (device is null)
            {
                if (status is OverallStatus.OperationsCompleted or OverallStatus.OperationCompleted)
                {
                    PartCompleted();
                }
                return;
            }

            var mac = device.MacAddress.ToString();
            if (status is OverallStatus.IpSetSuccess or OverallStatus.IpSetFailure && _DeviceConfigurationsDataCache.TryGetValue(mac, out var configuration))
            {
                if (status == OverallStatus.IpSetSuccess)
                {
                    DeviceConfigurationUtility.UpdateConfigurationOnCurrentDevice(Operations.IPConfiguration, configuration);
                }
                configuration.IsSetIpOperationCompleted = true;
                _IOBulkConfigurationHandler.ExecuteIpAddressDependentOperations(mac, status == OverallStatus.IpSetSuccess);
            }

            _Request.ClientContext.NotifyData(new ScanActionStatusData { Status = status.FirstName(), DeviceIdentifier = mac, Description = description }.ToTransferObjectData());
        }

        /// <summary>
        /// An operation that a device refuses, or that the IO layer leaves out, is reported as the device's bulk result.
        /// </summary>
        private void OperationStatusHandler(DeviceScanData device, Operations operation, OperationStatus status, bool isIntermediateResponse)
        {
            _Request.ClientContext.NotifyData(new PniBulkConfigResponseData { DeviceMacAddress = device?.MacAddress.ToString(),
                ConfigurationResponseList = new() { new(operation, status, string.Empty) }, UpdatedDeviceData = device,
                IsIntermediateResponse = isIntermediateResponse }.ToTransferObjectData());
        }

        /// <summary>
        /// Once both parts have ended, the client is unregistered from the progress statuses and the end is sent.
        /// </summary>
        private void PartCompleted()
        {
            if (Interlocked.Decrement(ref _PendingParts) == 0)
            {
                _StatusService.UnRegisterClientContext(_Request.ClientContext.OperationsIdentifier);
                _Request.ClientContext.NotifyData(new ScanActionStatusData { Status = ScanStatus.End.ToString() }.ToTransferObjectData());
            }
        }
    }
}
