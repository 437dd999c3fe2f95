/*
 * Creates one status-collection actor on the system-services actor system when constructed, and
 * each public method posts a message to it and returns without waiting, so registration,
 * unregistration and status reports are handled one at a time in the order the actor receives
 * them.
 */
using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Utilities;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class DeviceConfigruationsStatusService:IDeviceConfigruationsStatusService
    {
        private IActorRef _StatusActor;
        private Akka.Actor.ActorSystem _ActorSystem;
        public DeviceConfigruationsStatusService(IActorSystemManager actorSystemManager)
        {
            _ActorSystem = actorSystemManager?.SystemServicesActorSystem as Akka.Actor.ActorSystem;
            // The actor is created once here, and every later call reaches the same instance
            // through this reference.
            _StatusActor = _ActorSystem.ActorOf(Props.Create(() => (new DeviceConfigurationsStatusCollectionActor())), nameof(DeviceConfigruationsStatusService));
        }

        /// <summary>
        /// Terminates the whole actor system obtained from the manager, not only the status actor,
        /// once the service is finalized.
        /// </summary>
        ~DeviceConfigruationsStatusService()
        {
            _ActorSystem?.Terminate();
        }

        public void RegisterClientContext(string operationsIdentifier, IClientContext clientContext, int numberOfOperations, string additionalIdentifier)
        {
            _StatusActor?.Tell(new RegisterClientContext(operationsIdentifier, clientContext, numberOfOperations, additionalIdentifier));
        }

        public void UnRegisterClientContext(string operationsIdentifier)
        {
            _StatusActor?.Tell(new UnRegisterClientContext(operationsIdentifier));
        }

        public void SendConfigruationStatus(DeviceConfigurationStatus status)
        {
            _StatusActor?.Tell(new SendDeviceConfigurationStatus(status));
        }
    }
}
