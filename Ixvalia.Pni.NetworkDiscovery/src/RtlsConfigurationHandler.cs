using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Siemens.Rtls.Interfaces;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Rtls.Interfaces;
using IRtlsDevice = Siemens.Rtls.Interfaces.IRtlsDevice;
using ConfigurationType = Siemens.Rtls.Interfaces.ConfigurationType;
using ConfigurationResult = Siemens.Rtls.Interfaces.ConfigurationResult;
using RtlsDevice = Ixvalia.Pni.Discovery.RtlsDevice;

namespace Ixvalia.Pni.NetworkDiscovery
{
#nullable enable

    public class RtlsConfigurationHandler
    {
        #region members

        private readonly EventLogger? _Log;

        /// <summary>
        /// A dictionary of all the RTLS devices we currently execute the operations on.
        /// The key is the mac address of a rtls device while the RtlsDeviceAndOperations object
        /// is our abstraction for the original and updated device data and a list of operations
        /// that are being concurently executed on the device. Additionaly for the IP v4 set we have
        /// a property for holding the sub (atomic) operations which can be be exectuted concurrently.
        /// </summary>
        private readonly IDictionary<PhysicalAddress, RtlsDeviceAndOperations>? _DeviceAndOperations;

        /// <summary>
        /// The status handler of the <see cref="NetworkTechnologiesLayer"/>
        /// </summary>
        private readonly Action<OverallStatus, IDiscoveryDevice, string, string>? _StatusHandler;

        /// <summary>
        /// The internal service of the <see cref="Siemens.Rtls.Interfaces"/> that handles
        /// the execution of the Rtls configurations
        /// </summary>
        private readonly IRtlsConfigService? _RtlsConfigurationService;

        private  bool _IsForceIpSet;

        /// <summary>
        /// The unique operations identifier given by the normal flow execution
        /// </summary>
        private string? _OperationsIdentifier;

        #endregion members

        /// <summary>
        /// Constructor which initializes all the members
        /// </summary>
        /// <param name="statusHandlerLayer">The status handler action of the Network technologies layer/</param>
        /// <param name="rtlsConfigurationService">The rtls configuration service of the Siemens.Rtls.Interfaces</param>
        /// <param name="log">The log handler</param>
        /// <param name="operationsIdentifier">The unique identifier given by the normal flow execution.</param>
        public RtlsConfigurationHandler(
            Action<OverallStatus, IDiscoveryDevice, string, string>? statusHandlerLayer,
            IRtlsConfigService? rtlsConfigurationService,
            EventLogger? log,
            string operationsIdentifier)
        {
            _StatusHandler = statusHandlerLayer;
            _RtlsConfigurationService = rtlsConfigurationService;
            _DeviceAndOperations = new ConcurrentDictionary<PhysicalAddress, RtlsDeviceAndOperations>();
            _IsForceIpSet = false;
            _Log = log.ForClass<RtlsConfigurationHandler>()?.ForSession(operationsIdentifier);
            _OperationsIdentifier = operationsIdentifier;
        }

        private static int ConvertSubnetMaskToSubnetMaskDepth(IPAddress subnetMask)
        {
            var octets = subnetMask.ToString().Split('.');
            var maskDepth = 0;
            // Each octet is written as 8 binary digits and reversed, and the octet order is
            // reversed as well. The string then starts at the least significant bit of the last
            // octet, so the loop counts zeros from the low end.
            var bits = string.Join(".", octets
                .Select(octet =>
                    new string(Convert.ToString(int.Parse(octet), 2).PadLeft(8, '0').Reverse().ToArray()))
                .ToArray()
                .Reverse());

            for (var i = 0; i < bits.Length; i++)
            {
                // The dots joining the octets are not bits and must not add to the depth.
                if (bits[i] == '.')
                {
                    continue;
                }

                if (bits[i] == '1')
                {
                    return maskDepth;
                }

                maskDepth++;
            }

            return maskDepth;
        }

        /// <summary>
        /// Blocks until every per-device task has issued its requests. Results arrive later through
        /// RtlsConfigurationResultHandler, and AllRtlsConfigurationsCompleted is raised from there
        /// once the dictionary empties. The tuple is the scanned data, the requested data, and the
        /// requested operation flags.
        /// </summary>
        public void Execute(List<Tuple<DeviceScanData, DeviceScanData, ControlOperations>> rtlsDevicesAndOpearations)
        {
            // Lets create a task for every visited device and execute the flow
            IList<Task>? rtlsConfigurationTasks = new List<Task>();
            // One task per device, so different devices register in the shared concurrent
            // dictionary at the same time. Each device's own operations run one after another
            // inside its task.
            rtlsDevicesAndOpearations.ForEach(deviceInfo =>
            {
                // Lets create a task for every single device we do operations on
                var rtlsConfiguration = Task.Run(() =>
                {
                    // GetDhcp must stay first. It registers the device entry, and its result
                    // updates the stored device data before the later operations use it.
                    switch (deviceInfo.Item3.HasFlag(ControlOperations.GetDhcp))
                    {
                        case true:
                            // This one goes before SetDhcp because it needs to get the DHcP parameters and fill our structure first
                            HandleGetDhcpOperation(deviceInfo);
                            break;
                    }

                    // A forced IP sends an EnableDhcp request with false. Its result comes back as
                    // EnableDhcp and removes a SetDhcp entry, the same as a normal SetDhcp.
                    switch (deviceInfo.Item2.ForceSetIp)
                    {
                        case true:
                            HandleForceSetIp(deviceInfo);
                            break;
                    }

                    switch (deviceInfo.Item3.HasFlag(ControlOperations.SetLocatingManager))
                    {
                        case true:
                            HandleSetLocatingManagerOperation(deviceInfo);
                            break;
                    }

                    switch (deviceInfo.Item3.HasFlag(ControlOperations.SetIp))
                    {
                        case true:
                            HandleSetIpOperation(deviceInfo);
                            break;
                    }

                    switch (deviceInfo.Item3.HasFlag(ControlOperations.SetDhcp))
                    {
                        case true:
                            HandleSetDhcpOperation(deviceInfo);
                            break;
                    }

                });

                rtlsConfigurationTasks.Add(rtlsConfiguration);
            });

            // Waits only for requests to be issued, not for their results. The empty check below
            // therefore catches only the case where no operation registered anything.
            Task.WaitAll(rtlsConfigurationTasks.ToArray());

            // If nothing was registered, no result callback will ever arrive. Without this call
            // the completion event would never fire.
            if (_DeviceAndOperations.Count == 0)
            {
                // No devices were found with operations, this must not ever happen! 
                _Log.InfoEvent(LogScenarioEvent.HandlingRtlsOperations, "No devices and operations to proceed, going for all operations complete.");
                NotifyAllRtlsOperationsDone();
            }
        }

        /// <summary>
        /// Registers a SetDhcp entry and turns DHCP off on the device. This also sets the
        /// handler-wide force flag, so SetDhcp status notifications are suppressed for every device
        /// from then on.
        /// </summary>
        private void HandleForceSetIp(
            Tuple<DeviceScanData?, DeviceScanData?, ControlOperations> deviceInfo)
        {
            // Check and add are separate steps. Two tasks adding the same MAC would make Add
            // throw, so each MAC must appear in only one tuple.
            if (_DeviceAndOperations.Count == 0 || !_DeviceAndOperations.ContainsKey(deviceInfo.Item1.MacAddress))
            {
                var deviceAndOperations = new RtlsDeviceAndOperations()
                {
                    OriginalDevice = deviceInfo.Item1.GetRtlsDevice(),
                    UpdatedDevice = deviceInfo.Item2.GetRtlsDevice(),
                    Operations = new List<ControlOperations>()
                };
                deviceAndOperations.Operations.Add(ControlOperations.SetDhcp);
                _DeviceAndOperations.Add(deviceInfo.Item1.MacAddress, deviceAndOperations);
            }
            else
            {
                _DeviceAndOperations[deviceInfo.Item1.MacAddress].Operations.Add(ControlOperations.SetDhcp);
            }

            var rtlsDevice = LoadDeviceDataForConfiguration(deviceInfo);

            _IsForceIpSet = true;
            _RtlsConfigurationService.SetTheConfiguration(rtlsDevice, false,
                ConfigurationType.EnableDhcp,
                _OperationsIdentifier, RtlsConfigurationResultHandler);
        }

        /// <summary>
        /// Records one flag per IP setting actually sent. The conditions here must match the ones
        /// in HandleSetIpOperation so each failure clears exactly one pending flag.
        /// </summary>
        private void HandleSetIpSubOperation(Tuple<DeviceScanData, DeviceScanData, ControlOperations> deviceInfo)
        {
            if (!Equals(deviceInfo.Item1.IpAddress, deviceInfo.Item2.IpAddress) || deviceInfo.Item2.ForceSetIp)
            {
                _DeviceAndOperations[deviceInfo.Item1.MacAddress].IpSubOperations |= ConfigurationType.SetIpAddress;
            }

            if (!Equals(deviceInfo.Item1.SubnetMask, deviceInfo.Item2.SubnetMask))
            {
                _DeviceAndOperations[deviceInfo.Item1.MacAddress].IpSubOperations |= ConfigurationType.SetSubnetMask;
            }

            if (!Equals(deviceInfo.Item1.Gateway, deviceInfo.Item2.Gateway))
            {
                _DeviceAndOperations[deviceInfo.Item1.MacAddress].IpSubOperations |= ConfigurationType.SetGateway;
            }
        }

        private void NotifyAllRtlsOperationsDone()
        {
            AllRtlsConfigurationsCompleted?.Invoke();
        }

        /// <summary>
        /// Called back by the configuration service for every request. The device's entry must
        /// still exist, or the indexer throws. The updated device data replaces the stored copy
        /// before the completion check.
        /// </summary>
        public void RtlsConfigurationResultHandler(IRtlsDevice updatedDevice, ConfigurationType typeOfConfiguration,
            ConfigurationResult configurationResult)
        {
            var rtlsDevice = new RtlsDevice(IxvaliaProtocolType.Rtls, updatedDevice.MacAddress,
                updatedDevice.DeviceIpAddress, updatedDevice.SubnetMask, updatedDevice.GatewayIpAddress,
                updatedDevice.LocatingManagerIpAddress, updatedDevice.FirmwareVersion,
                updatedDevice.SerialNumber, updatedDevice.Mlfb,
                updatedDevice.DeviceType, updatedDevice.OwnPort)
            {
                IsDhcpEnabled = updatedDevice.IsDhcpEnabled
            };
            
            switch (typeOfConfiguration)
            {
                // The GetDhcp request was sent as ResetIpConfigToStatic, so its reply is routed
                // here.
                case ConfigurationType.ResetIpConfigToStatic:
                    rtlsDevice = GetDhcpResponseHandler(configurationResult, rtlsDevice);
                    break;

                case ConfigurationType.SetLocatingManager:
                    rtlsDevice = SetLocatingManagerResponseHandler(configurationResult, rtlsDevice);
                    break;

                case ConfigurationType.EnableDhcp:
                    rtlsDevice = SetDhcpResponseHandler(configurationResult, rtlsDevice);
                    break;

                case ConfigurationType.SetIpAddress:
                case ConfigurationType.SetSubnetMask:
                case ConfigurationType.SetGateway:
                    rtlsDevice = SetIpResponseHandler(typeOfConfiguration, configurationResult, rtlsDevice);
                    break;
            }

            // The stored UpdatedDevice is the last reply's data. It is what the device summary
            // reports.
            _DeviceAndOperations[rtlsDevice.MacAddress].UpdatedDevice = rtlsDevice;
            HandleDeviceOperationAndFullOperationComplete(rtlsDevice);
        }

        /// <summary>
        /// Once a device has no pending operations, its summary is sent and it is dropped. When the
        /// last device goes, the completion event is raised. Callbacks can arrive at the same time,
        /// so the count seen here decides who raises the event.
        /// </summary>
        private void HandleDeviceOperationAndFullOperationComplete(RtlsDevice rtlsDevice)
        {
            if (_DeviceAndOperations[rtlsDevice.MacAddress].Operations.Count == 0)
            {
                // Remove the device that has all the operations done,
                // because we dont need it anymore!
                NotifyTheOpeationResult(_DeviceAndOperations[rtlsDevice.MacAddress].UpdatedDevice.GetModel(),
                    OverallStatus.DeviceSummary);
                // Removal is what lets the Count reach zero; leaving entries would block
                // completion.
                _DeviceAndOperations.Remove(rtlsDevice.MacAddress);

                // If all Rtls operations are done we need to notify the PNI
                if (_DeviceAndOperations.Count == 0)
                {
                    // We done with everything, notify the pni that all rtls configs are executed!
                    NotifyAllRtlsOperationsDone();
                }
            }
        }

        private RtlsDevice GetDhcpResponseHandler(ConfigurationResult configurationResult, RtlsDevice rtlsDevice)
        {
            switch (configurationResult)
            {
                case ConfigurationResult.Success:
                    // Update the ParamSet status record in the UI
                    NotifyTheOpeationResult(rtlsDevice.GetModel(), OverallStatus.ParamSetSyncSuccess);
                    break;

                case ConfigurationResult.Failed:
                    // Update the ParamSet status record in the UI
                    NotifyTheOpeationResult(rtlsDevice.GetModel(), OverallStatus.ParamSetSyncFailed);
                    break;
            }
            
            _Log.DebugEvent(LogScenarioEvent.HandlingRtlsResults, "Inside the result config handler! Dhcp params = {isDhcpEnabled}", rtlsDevice.IsDhcpEnabled);

            // List.Remove drops only one occurrence, so a device with duplicate GetDhcp entries
            // needs one reply per entry.
            _DeviceAndOperations[rtlsDevice.MacAddress].Operations.Remove(ControlOperations.GetDhcp);

            return rtlsDevice;
        }

        /// <summary>
        /// One SetIp entry covers up to three separate requests; each reply clears its
        /// sub-operation and the last one removes the entry. Each reply is reported as IpSuccess
        /// or IpFail.
        /// </summary>
        private RtlsDevice SetIpResponseHandler(ConfigurationType typeOfConfiguration, ConfigurationResult configurationResult, RtlsDevice rtlsDevice)
        {
            switch (configurationResult)
            {
                case ConfigurationResult.Success:
                    // Update the ParamSet status record in the UI
                    NotifyTheOpeationResult(rtlsDevice.GetModel(), OverallStatus.IpSuccess);
                    _DeviceAndOperations[rtlsDevice.MacAddress].IpSubOperations &= ~typeOfConfiguration;
                    if (_DeviceAndOperations[rtlsDevice.MacAddress].IpSubOperations == 0)
                        _DeviceAndOperations[rtlsDevice.MacAddress].Operations.Remove(ControlOperations.SetIp);
                    break;

                case ConfigurationResult.Failed:
                    // Update the ParamSet status record in the UI
                    NotifyTheOpeationResult(rtlsDevice.GetModel(), OverallStatus.IpFail);
                    // Remove the subOperation we just did since it failed
                    _DeviceAndOperations[rtlsDevice.MacAddress].IpSubOperations &= ~typeOfConfiguration;

                    // No subOperations left
                    if (_DeviceAndOperations[rtlsDevice.MacAddress].IpSubOperations == 0)
                    {
                        _DeviceAndOperations[rtlsDevice.MacAddress].Operations.Remove(ControlOperations.SetIp);
                    }

                    break;
                default:
                    _DeviceAndOperations[rtlsDevice.MacAddress].Operations.Remove(ControlOperations.SetIp);
                    break;
            }

            return rtlsDevice;
        }

        private RtlsDevice SetDhcpResponseHandler(ConfigurationResult configurationResult, RtlsDevice rtlsDevice)
        {
            // After a forced IP, the DHCP reply is internal, so no DHCP status is shown for it.
            if (!_IsForceIpSet)
            {
                switch (configurationResult)
                {
                    case ConfigurationResult.Success:
                        // Update the ParamSet status record in the UI
                        NotifyTheOpeationResult(rtlsDevice.GetModel(), OverallStatus.DchpSuccess);
                        break;

                    default:
                        // Update the ParamSet status record in the UI
                        NotifyTheOpeationResult(rtlsDevice.GetModel(), OverallStatus.DchpFail);
                        break;
                }
            }

            _DeviceAndOperations[rtlsDevice.MacAddress].Operations.Remove(ControlOperations.SetDhcp);

            return rtlsDevice;
        }

        private RtlsDevice SetLocatingManagerResponseHandler(ConfigurationResult configurationResult, RtlsDevice rtlsDevice)
        {
            switch (configurationResult)
            {
                case ConfigurationResult.Success:
                    // Update the ParamSet status record in the UI
                    NotifyTheOpeationResult(rtlsDevice.GetModel(), OverallStatus.SetLocatingManagerSuccess);
                    break;

                default:
                    // Update the ParamSet status record in the UI
                    NotifyTheOpeationResult(rtlsDevice.GetModel(), OverallStatus.SetLocatingManagerFail);
                    break;
            }
            
            _DeviceAndOperations[rtlsDevice.MacAddress].Operations.Remove(ControlOperations.SetLocatingManager);

            return rtlsDevice;
        }

        private void HandleGetDhcpOperation(Tuple<DeviceScanData, DeviceScanData, ControlOperations> deviceInfo)
        {
            // Same check-then-add registration as the other handlers. The device entry is created
            // by the first operation that runs for the MAC.
            if (_DeviceAndOperations.Count == 0 || !_DeviceAndOperations.ContainsKey(deviceInfo.Item1.MacAddress))
            {
                var deviceAndOperations = new RtlsDeviceAndOperations()
                {
                    OriginalDevice = deviceInfo.Item1.GetRtlsDevice(),
                    UpdatedDevice = deviceInfo.Item2.GetRtlsDevice(),
                    Operations = new List<ControlOperations>()
                };
                deviceAndOperations.Operations.Add(ControlOperations.GetDhcp);
                _DeviceAndOperations.Add(deviceInfo.Item1.MacAddress, deviceAndOperations);
            }
            else
            {
                _DeviceAndOperations[deviceInfo.Item1.MacAddress].Operations.Add(ControlOperations.GetDhcp);
            }

            var rtlsDeviceData = LoadDeviceDataForConfiguration(deviceInfo);

            _RtlsConfigurationService.GetTheConfiguration(rtlsDeviceData, ConfigurationType.ResetIpConfigToStatic,
                _OperationsIdentifier, RtlsConfigurationResultHandler);
        }

        /// <summary>
        /// Requests are always addressed using the scanned, original settings, because the device
        /// is still reachable at those addresses while changes are applied.
        /// </summary>
        private IRtlsDevice LoadDeviceDataForConfiguration(Tuple<DeviceScanData, DeviceScanData, ControlOperations> deviceInfo)
        {
            var originalDevice = _DeviceAndOperations[deviceInfo.Item1.MacAddress].OriginalDevice;
            return new RtlsDeviceData()
            {
                DeviceIpAddress = originalDevice.IpAddress,
                MacAddress = originalDevice.MacAddress,
                SubnetMaskDepth = ConvertSubnetMaskToSubnetMaskDepth(originalDevice.SubnetMask),
                GatewayIpAddress = originalDevice.Gateway,
                LocatingManagerIpAddress = originalDevice.LocatingManagerIpAddress,
                EnableDhcp = originalDevice.IsDhcpEnabled,
                OwnPort = originalDevice.OwnPort
            }.GetRtlsDevice();
        }

        private void HandleSetLocatingManagerOperation(Tuple<DeviceScanData, DeviceScanData, ControlOperations> deviceInfo)
        {
            if (_DeviceAndOperations.Count == 0 || !_DeviceAndOperations.ContainsKey(deviceInfo.Item1.MacAddress))
            {
                var deviceAndOperations = new RtlsDeviceAndOperations()
                {
                    OriginalDevice = deviceInfo.Item1.GetRtlsDevice(),
                    UpdatedDevice = deviceInfo.Item2.GetRtlsDevice(),
                    Operations = new List<ControlOperations>()
                };
                deviceAndOperations.Operations.Add(ControlOperations.SetLocatingManager);
                _DeviceAndOperations.Add(deviceInfo.Item1.MacAddress, deviceAndOperations);
            }
            else
            {
                _DeviceAndOperations[deviceInfo.Item1.MacAddress].Operations.Add(ControlOperations.SetLocatingManager);
            }

            var rtlsDevice = LoadDeviceDataForConfiguration(deviceInfo);

            // The new locating manager address comes from the requested data stored at
            // registration.
            _RtlsConfigurationService.SetTheConfiguration(rtlsDevice,
                _DeviceAndOperations[deviceInfo.Item1.MacAddress].UpdatedDevice.LocatingManagerIpAddress,
                ConfigurationType.SetLocatingManager,
                _OperationsIdentifier, RtlsConfigurationResultHandler);
        }

        private void HandleSetIpOperation(Tuple<DeviceScanData, DeviceScanData, ControlOperations> deviceInfo)
        {
            if (_DeviceAndOperations.Count == 0 || !_DeviceAndOperations.ContainsKey(deviceInfo.Item1.MacAddress))
            {
                var deviceAndOperations = new RtlsDeviceAndOperations()
                {
                    OriginalDevice = deviceInfo.Item1.GetRtlsDevice(),
                    UpdatedDevice = deviceInfo.Item2.GetRtlsDevice(),
                    Operations = new List<ControlOperations>()
                };
                deviceAndOperations.Operations.Add(ControlOperations.SetIp);
                _DeviceAndOperations.Add(deviceInfo.Item1.MacAddress, deviceAndOperations);
            }
            else
            {
                _DeviceAndOperations[deviceInfo.Item1.MacAddress].Operations.Add(ControlOperations.SetIp);
            }
            
            // Adjust the subOperations
            HandleSetIpSubOperation(deviceInfo);

            var rtlsDevice = LoadDeviceDataForConfiguration(deviceInfo);
            var firstScanData = deviceInfo.Item1;
            var secondScanData = deviceInfo.Item2;
            // A forced IP re-sends the address even if it did not change, which keeps this check
            // in step with HandleSetIpSubOperation.
            if (!Equals(firstScanData.IpAddress, secondScanData.IpAddress) ||  deviceInfo.Item2.ForceSetIp)
            {
                _RtlsConfigurationService.SetTheConfiguration(rtlsDevice,
                    secondScanData.IpAddress,
                    ConfigurationType.SetIpAddress,
                    _OperationsIdentifier, RtlsConfigurationResultHandler);
            }

            // The service is given the trailing-zero count produced by
            // ConvertSubnetMaskToSubnetMaskDepth, not the dotted mask.
            if (!Equals(firstScanData.SubnetMask, secondScanData.SubnetMask))
            {
                // Convert it
                var subnetMaskDepth = ConvertSubnetMaskToSubnetMaskDepth(secondScanData.SubnetMask);
                _RtlsConfigurationService.SetTheConfiguration(rtlsDevice,
                    subnetMaskDepth, ConfigurationType.SetSubnetMask,
                    _OperationsIdentifier, RtlsConfigurationResultHandler);
            }

            if (!Equals(firstScanData.Gateway, secondScanData.Gateway))
            {
                _RtlsConfigurationService.SetTheConfiguration(rtlsDevice,
                    secondScanData.Gateway,
                    ConfigurationType.SetGateway,
                    _OperationsIdentifier, RtlsConfigurationResultHandler);
            }
        }

        private void HandleSetDhcpOperation(Tuple<DeviceScanData, DeviceScanData, ControlOperations> deviceInfo)
        {
            if (_DeviceAndOperations.Count == 0 || !_DeviceAndOperations.ContainsKey(deviceInfo.Item1.MacAddress))
            {
                var deviceAndOperations = new RtlsDeviceAndOperations()
                {
                    OriginalDevice = deviceInfo.Item1.GetRtlsDevice(),
                    UpdatedDevice = deviceInfo.Item2.GetRtlsDevice(),
                    Operations = new List<ControlOperations>()
                };
                deviceAndOperations.Operations.Add(ControlOperations.SetDhcp);
                _DeviceAndOperations.Add(deviceInfo.Item1.MacAddress, deviceAndOperations);
            }
            else
            {
                _DeviceAndOperations[deviceInfo.Item1.MacAddress].Operations.Add(ControlOperations.SetDhcp);
            }

            var rtlsDevice = LoadDeviceDataForConfiguration(deviceInfo);

            _RtlsConfigurationService.SetTheConfiguration(rtlsDevice, 
                _DeviceAndOperations[deviceInfo.Item1.MacAddress].UpdatedDevice.IsDhcpEnabled, ConfigurationType.EnableDhcp,
                _OperationsIdentifier, RtlsConfigurationResultHandler);
        }

        /// <summary>
        /// Static, so status calls are serialised across all handler instances, not just this one.
        /// </summary>
        private static readonly object StatusNotifierLock = new object();
        public event Action? AllRtlsConfigurationsCompleted;

        private void NotifyTheOpeationResult(DeviceScanData deviceData,
            OverallStatus overallStatus = default)
        {
            lock (StatusNotifierLock)
            {
                // The transport label is fixed as "Tcp" and the message is empty for every status.
                _StatusHandler?.Invoke(overallStatus, deviceData.GetRtlsDevice(), "Tcp", string.Empty);
            }
        }
    }

    /// <summary>
    /// A model that represents the abstractions for the device and its operations.
    /// </summary>
    internal class RtlsDeviceAndOperations
    {
        /// <summary>
        /// The original device data
        /// </summary>
        public Ixvalia.Pni.Discovery.Interfaces.IRtlsDevice OriginalDevice { get; set; }

        /// <summary>
        /// The updated device data, used in a case
        /// when we need to modify the original data.
        /// </summary>
        public Ixvalia.Pni.Discovery.Interfaces.IRtlsDevice UpdatedDevice { get; set; }

        /// <summary>
        /// The list of atomic operations being executed on a device
        /// for which this object is used.
        /// </summary>
        public IList<ControlOperations>? Operations { get; set; }

        /// <summary>
        /// The list of atomic operations being executed on a Ip set
        /// for which this object is used because of a different schema of the possible
        /// atomic operations for that case.
        /// </summary>
        public ConfigurationType IpSubOperations { get; set; }
    }
}
