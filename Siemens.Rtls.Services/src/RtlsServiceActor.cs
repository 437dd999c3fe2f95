/*
 * Tracks configuration requests per device MAC, reports each result to the caller's callback and
 * decides when a device gets a soft reset. A setup message supplies the discovered-device
 * callback, configuration service and logger, and must arrive before the other messages because
 * the handlers use them. Discovered devices and the discovery-completed state go to that callback.
 * A request message records its configuration type in the device's pending flags. A result message
 * invokes the stored callback and clears that type, and once nothing is pending it may tell the
 * result's sender to soft reset.
 */
using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;
using Siemens.Rtls.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Ixvalia.Pni.Logger;

namespace Siemens.Rtls.Services
{
    public class RtlsServiceActor : ReceiveActor
    {
        #region --Constant--

        private const string SoftReset = "SoftReset";

        #endregion

        #region --Internal Members--

        //Variables
        internal Action<object> _DeviceDataProcessor;
        internal IConfigureRtlsDevice _RtlsConfigurationService;
        internal List<IPAddress> _DevicesForAdditionalInfo;
        /// <summary>
        /// Pending configuration types per device MAC, as bit flags, plus the callback registered
        /// by the first outstanding request.
        /// </summary>
        internal IDictionary<PhysicalAddress, ConfigResultData> _ConfigurationResultProcessor;
        internal IActorRef _DiscoveryActorRef;

        #endregion

        #region --Private Members--

        private ILoggerService _Logger;
        private EventLogger _Log;

        private bool _IsSoftResetRequired;
        private bool _AnySuccessfulOperationOnDevice;

        /// <summary>
        /// MACs whose pending work was more than a lone deviceIPWrite when a result arrived;
        /// cleared when the device finishes.
        /// </summary>
        private HashSet<PhysicalAddress> _DevicesNeedingSoftReset = new HashSet<PhysicalAddress>();
        /// <summary>
        /// MACs with at least one ok result since their last finish.
        /// </summary>
        private HashSet<PhysicalAddress> _DevicesWithSuccessfulOperation = new HashSet<PhysicalAddress>();

        #endregion

        #region --Constructor--

        public RtlsServiceActor()
        {
            _ConfigurationResultProcessor = new Dictionary<PhysicalAddress, ConfigResultData>();
            _DevicesForAdditionalInfo = new List<IPAddress>();

            Receive<(PhysicalAddress deviceMacAddress, ConfigurationType typeOfConfiguration, Action<IRtlsDevice, ConfigurationType, ConfigurationResult> _ConfigurationResultProcessor, string OperationsIdentifier)>(configResultProcessor =>
            {
                var configResultData = new ConfigResultData();
                configResultData.ConfigResultProcessor = configResultProcessor._ConfigurationResultProcessor;
                configResultData.TypeOfConfiguration = configResultProcessor.typeOfConfiguration;

                // Reassigns the shared logger, so later log lines, including result logs, carry
                // this request's session and scenario.
                _Log = _Log.ForSession(configResultProcessor.OperationsIdentifier);

                if (configResultProcessor.typeOfConfiguration.Equals(ConfigurationType.deviceIPWrite))
                {
                    _Log = _Log.ForScenario(LogScenario.SetIpConfig);
                }
                else
                {
                    _Log = _Log.ForScenario(LogScenario.GetIpConfig);
                }

                _Log.InfoEvent(LogScenarioEvent.Start, "In Rtls service actor : Received the request from {device} for {configuration} at {time}", configResultProcessor.deviceMacAddress, configResultProcessor.typeOfConfiguration, DateTime.Now.ToLongTimeString());

                // Only the first request for a MAC stores its callback; later ones just add their
                // type (pending A plus request B gives A|B), and their callbacks are not kept.
                if (!_ConfigurationResultProcessor.ContainsKey(configResultProcessor.deviceMacAddress))
                {
                    _ConfigurationResultProcessor.Add(configResultProcessor.deviceMacAddress, configResultData);
                }
                else
                {
                    _ConfigurationResultProcessor[configResultProcessor.deviceMacAddress].TypeOfConfiguration |= configResultProcessor.typeOfConfiguration;
                }
            });

            Receive<(Action<object> DeviceDataProcessor, IConfigureRtlsDevice RtlsConfigurationService, ILoggerService Logger)>(deviceDataProcessor =>
            {
                _DeviceDataProcessor = deviceDataProcessor.DeviceDataProcessor;
                _RtlsConfigurationService = deviceDataProcessor.RtlsConfigurationService;
                _Logger = deviceDataProcessor.Logger;

                // Until this runs, _Log is null and the request and result handlers cannot log.
                _Log = _Logger.EventLogger.ForClass<RtlsServiceActor>();
            });

            Receive<IRtlsDevice>(device =>
            {
                _DeviceDataProcessor.Invoke(device);
            });

            Receive<RtlsDiscoveryState>(state =>
            {
                // Other discovery states are not passed on.
                if (state.Equals(RtlsDiscoveryState.DiscoveryCompleted))
                {
                    _DeviceDataProcessor.Invoke(state);
                }
            });

            Receive<(IActorRef Sender, IRtlsDevice device, ConfigurationType typeOfConfiguration, ConfigurationResult configurationResult)>(configResult =>
            {
                // The indexer throws if no request registered this MAC, so a result must follow a
                // request.
                var configResultData = _ConfigurationResultProcessor[configResult.device.MacAddress];

                // Colours console output around the result log line: cyan for ok, dark red
                // otherwise.
                Console.ForegroundColor = configResult.configurationResult == ConfigurationResult.ok ? ConsoleColor.Cyan : ConsoleColor.DarkRed;
                _Log.InfoEvent(LogScenarioEvent.Finish, "{Mac} {Operation} {Configuration} {Result}", configResult.device.MacAddress.ToString(), "Response", configResult.typeOfConfiguration.ToString(), configResult.configurationResult.ToString());
                Console.ResetColor();

                // The callback runs before the bookkeeping, for every result including failures.
                configResultData.ConfigResultProcessor(configResult.device, configResult.typeOfConfiguration, configResult.configurationResult);

                // Compares the whole pending set, not one bit: if exactly deviceIPWrite is pending
                // the device is not marked, but deviceIPWrite combined with another type, or any
                // other type, marks it.
                if (!_ConfigurationResultProcessor[configResult.device.MacAddress].TypeOfConfiguration.Equals(ConfigurationType.deviceIPWrite))
                {
                    _DevicesNeedingSoftReset.Add(configResult.device.MacAddress);
                }

                if (configResult.configurationResult.Equals(ConfigurationResult.ok))
                {
                    _DevicesWithSuccessfulOperation.Add(configResult.device.MacAddress);
                }

                // Clears only the reported type's bits; with A|B pending, a result for A leaves B,
                // and a later result for B leaves None.
                _ConfigurationResultProcessor[configResult.device.MacAddress].TypeOfConfiguration &= ~configResult.typeOfConfiguration;

                //No other configuration required for the device.
                if (_ConfigurationResultProcessor[configResult.device.MacAddress].TypeOfConfiguration == ConfigurationType.None)
                {
                    _Log.InfoEvent(LogScenarioEvent.Unit, "No further operations on device : {configResult.device.DeviceIpAddress}", configResult.device.DeviceIpAddress);

                    // Remove returns whether the MAC was present, so each of these lines reads and
                    // clears that device's mark in one step.
                    _IsSoftResetRequired = _DevicesNeedingSoftReset.Remove(configResult.device.MacAddress);
                    _AnySuccessfulOperationOnDevice = _DevicesWithSuccessfulOperation.Remove(configResult.device.MacAddress);

                    // A soft reset needs both a mark and an ok result; it goes to the sender named
                    // in the result message, not to the actor's own Sender.
                    if (_IsSoftResetRequired && _AnySuccessfulOperationOnDevice)
                    {
                        _Log.InfoEvent(LogScenarioEvent.Unit, "Going for soft reset");
                        configResult.Sender.Tell(SoftReset);
                    }

                    // Dropping the entry lets the next request for this MAC register a fresh
                    // callback.
                    _ConfigurationResultProcessor.Remove(configResult.device.MacAddress);
                    // These flags only hold the finishing device's state, so they are reset each
                    // time a device finishes.
                    _IsSoftResetRequired = false;
                    _AnySuccessfulOperationOnDevice = false;
                }
            });
        }

        #endregion
    }
}
