/*
 * Starts device discovery by handing the work to actors. Initialize stores the service actor,
 * actor system and logger, and must run before DiscoverDevices, which reads them. Each
 * DiscoverDevices call creates a fresh discovery actor and sends it the addresses without waiting.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;
using Siemens.Rtls.Interfaces;

namespace Siemens.Rtls.Discovery
{
    public class RtlsDiscovery : IDiscovery
    {
        private IActorRef _RtlsServiceActor;
        private ActorSystem _RtlsServiceActorSystem;
        private ILoggerService _Logger;
        private EventLogger _Log;
        public void Initialize(IActorRef rtlsServiceRef, ActorSystem rtlsServiceSystem, ILoggerService logger)
        {
            _RtlsServiceActor = rtlsServiceRef;
            _RtlsServiceActorSystem = rtlsServiceSystem;
            _Logger = logger;
            _Log = _Logger.EventLogger.ForClass<RtlsDiscovery>();
        }
        public void DiscoverDevices(IList<UnicastIPAddressInformation> networkAddresses, string operationsIdentifier)
        {
            _Log = _Log.ForSession(operationsIdentifier).ForScenario(LogScenario.Discovery);
            _Log.InfoEvent(LogScenarioEvent.DiscoveryResponse, "Received Rtls discovery request for {count}", networkAddresses.Count);
            // A new actor is created on every call, each given the session-scoped logger.
            var _RtlsDiscoveryActor = _RtlsServiceActorSystem.ActorOf(Props.Create(() => new RtlsDiscoveryActor(_Log)));
            // Tell is fire-and-forget, so this method returns before any device answers.
            _RtlsDiscoveryActor.Tell((_RtlsServiceActor, networkAddresses));
        }
    }
}
