/*
 * Gets an actor system by name, or creates one, typed as object, and exposes three named systems
 * as properties.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IActorSystemManager
    {
        object GetActorSystem(string actorSystemName);

        object CreateOrGetActorSystem(string actorSystemName);

        object JobExecutionActorSystem { get; }

        object SystemServicesActorSystem { get; }

        object AuxilaryServicesActorSystems { get; }
    }
}
