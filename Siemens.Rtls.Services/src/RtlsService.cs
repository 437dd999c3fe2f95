/*
 * Fronts device discovery and configuration by passing callbacks through one actor. The
 * constructor creates the actor system, a RtlsServiceActor and the discovery service, then gives
 * discovery the actor and a logger service. DiscoverDevices must run first: it creates the
 * configuration service and sends the actor the device callback, that service and the logger,
 * which the actor needs before it handles requests. SetTheConfiguration and GetTheConfiguration
 * register the result callback with the actor under the device MAC, then forward the request.
 */
using Akka.Actor;
using Siemens.Rtls.Configuration.Common;
using Siemens.Rtls.Discovery;
using Siemens.Rtls.Interfaces;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading;
using Logger = Siemens.Rtls.Services.Logger;

namespace Siemens.Rtls.Services
{
    public class RtlsService : IRtlsService
    {
        #region --Private Members--

        // Constants
        private const string RtlsServiceSystemName = "RtlsServiceActorSystem";
        private const string RtlsServiceActorName = "RtlsServiceActor";

        // Variables
        private ActorSystem _RtlsServiceSystem;
        private IActorRef _RtlsServiceActor;

        // Services
        internal IDiscovery _DiscoveryService;
        internal IConfigureRtlsDevice _RtlsConfigurationService;

        // Members
        private Logger _Logger;
        private Ixvalia.Pni.Logger.ILoggerService _LoggerService;

        #endregion

        #region --Constructor--

        public RtlsService()
        {
            _RtlsServiceSystem = ActorSystem.Create(RtlsServiceSystemName);
            _RtlsServiceActor = _RtlsServiceSystem.ActorOf(Props.Create<RtlsServiceActor>(), RtlsServiceActorName);
            _DiscoveryService = new RtlsDiscovery();

            _Logger = Logger.GetLogger;
            _LoggerService = _Logger.LoggerConfiguration();

            (_DiscoveryService as RtlsDiscovery).Initialize(_RtlsServiceActor, _RtlsServiceSystem, _LoggerService);
        }

        #endregion

        #region --IRtlsService Implementation--

        public void SetTheConfiguration(IRtlsDevice device, object configData, ConfigurationType typeOfConfiguration, string operationsIdentifier, Action<IRtlsDevice, ConfigurationType, ConfigurationResult> configurationResult)
        {
            // This is queued in the actor's mailbox before the request is forwarded, so the
            // callback is registered before the device can answer.
            _RtlsServiceActor.Tell((device?.MacAddress, typeOfConfiguration, configurationResult, operationsIdentifier));

            // Null until DiscoverDevices runs; until then only the callback is registered.
            if (_RtlsConfigurationService != null)
            {
                _RtlsConfigurationService.SetTheConfiguration(device, configData, typeOfConfiguration, operationsIdentifier);
            }
        }

        public void GetTheConfiguration(IRtlsDevice device, ConfigurationType typeOfConfiguration, string operationsIdentifier, Action<IRtlsDevice, ConfigurationType, ConfigurationResult> configurationResult)
        {
            if (typeOfConfiguration.Equals(ConfigurationType.deviceIPWrite))
            {
                // Blocks the calling thread for two seconds when the requested type is
                // deviceIPWrite.
                Thread.Sleep(2000);
            }

            _RtlsServiceActor.Tell((device?.MacAddress, typeOfConfiguration, configurationResult, operationsIdentifier));

            if (_RtlsConfigurationService != null)
            {
                _RtlsConfigurationService.GetTheConfiguration(device, typeOfConfiguration, operationsIdentifier);
            }
        }

        public void DiscoverDevices(IList<UnicastIPAddressInformation> networkAddresses, string operationsIdentifier, Action<object> processDiscoverdDevice)
        {
            // Each discovery replaces the configuration service with a new one bound to this
            // operation identifier.
            _RtlsConfigurationService = new RtlsConfigurationService();
            (_RtlsConfigurationService as RtlsConfigurationService).Initialize(_RtlsServiceActor, _RtlsServiceSystem, _LoggerService, operationsIdentifier);

            // Tells the actor where to send discovered devices; this message also creates the
            // actor's event logger, which the request and result handlers use.
            _RtlsServiceActor.Tell((processDiscoverdDevice, _RtlsConfigurationService, _LoggerService));

            _DiscoveryService.DiscoverDevices(networkAddresses, operationsIdentifier);
        }

        #endregion
    }
}
