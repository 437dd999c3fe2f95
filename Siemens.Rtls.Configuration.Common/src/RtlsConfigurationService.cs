using System.Collections.Generic;
using Akka.Actor;
using Siemens.Rtls.Interfaces;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Core.Interfaces;
namespace Siemens.Rtls.Configuration.Common
{
    /// <summary>
    /// this service sets and gets the configurations to rtls devices
    /// </summary>
    public class RtlsConfigurationService : IConfigureRtlsDevice
    {
        #region private members
        private RTLSConfiguration _RtlsConfiguration;
        /// <summary>
        /// Keyed by MAC address, so each device has at most one actor; an entry is replaced when a
        /// new operation identifier arrives.
        /// </summary>
        internal IDictionary<System.Net.NetworkInformation.PhysicalAddress, IActorRef> _DeviceActors;        
        private IActorRef _RtlsServiceActor;
        private ActorSystem _RtlsServiceActorSystem;
        private ILoggerService _Logger;
        private EventLogger _Log;
        private string _OperationIdentifier;
        #endregion
        #region constructor
        /// <summary>
        /// constructor
        /// </summary>
        public RtlsConfigurationService()
        {
            _RtlsConfiguration = new RTLSConfiguration();            
            _DeviceActors = new Dictionary<System.Net.NetworkInformation.PhysicalAddress, IActorRef>();
        }
        #endregion

        #region public methods

        /// <summary>
        /// sets the configuration asynchronously to the rtls device with the help of device actor
        /// </summary>
        /// <param name="device">device object</param>
        /// <param name="configData">config data</param>
        /// <param name="typeOfConfiguration">type of configuration as io configuration,device configuration and device logical interface configuration</param>
        public void SetTheConfiguration(IRtlsDevice device, object configData, ConfigurationType typeOfConfiguration, string operationsIdentifier)
        {
            // A changed operation identifier means a new operation, so the device gets a fresh
            // actor even if it already had one.
            if (_OperationIdentifier != operationsIdentifier)
            {
                if (_DeviceActors.ContainsKey(device.MacAddress))
                {
                    // The old actor is only dropped from the map, not stopped, so it stays alive
                    // in the actor system.
                    _DeviceActors.Remove(device.MacAddress);
                }               
                var deviceActor = _RtlsServiceActorSystem.ActorOf(Props.Create(() => new DeviceActor(_RtlsServiceActor, _RtlsConfiguration, _Logger)));
                _DeviceActors.Add(device.MacAddress, deviceActor);
                // The identifier is shared by all devices, so after this change other devices keep
                // their existing actors until they are next called under a different identifier.
                _OperationIdentifier = operationsIdentifier;
            }
            // Covers a device first seen within the current operation, which the block above skips
            // because the identifier already matches.
            if (!_DeviceActors.ContainsKey(device.MacAddress))
            {
                var deviceActor = _RtlsServiceActorSystem.ActorOf(Props.Create(() => new DeviceActor(_RtlsServiceActor, _RtlsConfiguration, _Logger)));
                _DeviceActors.Add(device.MacAddress, deviceActor);
            }
            var deviceActorRef = _DeviceActors[device.MacAddress];
            // The tuple shape (device, data, type, identifier) is what the device actor receives;
            // it is sent without waiting for a reply.
            deviceActorRef?.Tell((device, configData, typeOfConfiguration, _OperationIdentifier));
        }

        /// <summary>
        /// gets the configuration asynchronously from the rtls device with the help of device actor
        /// </summary>
        /// <param name="device">device object</param>
        /// <param name="typeOfConfiguration">type of configuration as io configuration,device configuration and device logical interface configuration</param>
        public void GetTheConfiguration(IRtlsDevice device, ConfigurationType typeOfConfiguration, string operationsIdentifier)
        {
            // Initialize must run first, since _Log and the actor system are only set there;
            // otherwise this throws a null reference.
            _Log.DebugEvent(LogScenarioEvent.CONFIGURATION_GET_CONFIGURATION, "In RtlsConfigurationService: Received the get config request for : {deviceIp}", device.DeviceIpAddress);
            if (_OperationIdentifier != operationsIdentifier)
            {
                if (_DeviceActors.ContainsKey(device.MacAddress))
                {
                    _DeviceActors.Remove(device.MacAddress);
                }
                var deviceActor = _RtlsServiceActorSystem.ActorOf(Props.Create(() => new DeviceActor(_RtlsServiceActor, _RtlsConfiguration, _Logger)));
                _DeviceActors.Add(device.MacAddress, deviceActor);
                _OperationIdentifier = operationsIdentifier;
            }
            if (!_DeviceActors.ContainsKey(device.MacAddress))
            {
                var deviceActor = _RtlsServiceActorSystem.ActorOf(Props.Create(() => new DeviceActor(_RtlsServiceActor, _RtlsConfiguration, _Logger)));
                _DeviceActors.Add(device.MacAddress, deviceActor);
            }
            var deviceActorRef = _DeviceActors[device.MacAddress];
            // A null payload in the same tuple shape marks the message as a read request rather
            // than a write.
            deviceActorRef?.Tell((device, (object)null, typeOfConfiguration, _OperationIdentifier));
        }
        /// <summary>
        /// Initializes the Actor and ActorSystem for the device actor
        /// </summary>
        /// <param name="rtlsServiceActor">rtls host actor</param>
        /// <param name="rtlsServiceSystem">rtls host actor system</param>
        /// <param name="logger">logger</param>
        /// <param name="operationsIdentifier">operations identifier</param>
        public void Initialize(IActorRef rtlsServiceActor, ActorSystem rtlsServiceSystem, ILoggerService logger, string operationsIdentifier)
        {
            _RtlsServiceActor = rtlsServiceActor;
            _RtlsServiceActorSystem = rtlsServiceSystem;
            _Logger = logger;
            _Log =_Logger.EventLogger.ForClass<RtlsConfigurationService>();
            // Requests carrying this identifier reuse existing actors instead of renewing them.
            _OperationIdentifier = operationsIdentifier;
        }
        #endregion        
    }
}
