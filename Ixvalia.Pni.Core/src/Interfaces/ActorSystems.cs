/*
 * Name strings for the three actor systems: job execution, system services and auxiliary services.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public static class ActorSystems
    {
        public const string JobExecution = "JobExecutionActorSystem";
        public const string SystemServices = "SystemServicesActorSystem";
        public const string AuxilaryServices = "AuxilaryServicesActorSystem";
    }
}
