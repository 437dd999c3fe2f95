/*
 * Gives callers a front end for running jobs. The constructor publishes the injected services
 * through static ActorSystemServices and fetches the job actor system from the manager. It then
 * creates the IO and packet-capture service actors and the root JobExecutionParentActor, and sends
 * that root InitializeJobsParent. The public methods log each request and forward it as a message
 * to the root without waiting, so they return before the job is scheduled, updated or cancelled.
 */
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.JobExecutionSystem
{
    public class JobExecutionSystem : IJobExecutionSystem
    {
        private readonly Akka.Actor.ActorSystem _JobExecutionActorSystem;
        private readonly IActorRef _JobExecutionParentActor;
        private EventLogger _Log;

        public JobExecutionSystem(IIOService ioService, IDeviceCredentialService credentialServices, IFirmwareParsingManagement firmwareManagementService, ILoggerService loggerService, IActorSystemManager actorSystemManager)
        {
            _Log = loggerService?.EventLogger?.ForClass<JobExecutionSystem>()?.ForScenario(LogScenarios.JobExecutionSystem);


            ActorSystemServices.FirmwareParsingService = firmwareManagementService;
            ActorSystemServices.CredentialsService = credentialServices;
            ActorSystemServices.LoggerService = loggerService;

            // The manager exposes systems as object; the cast yields null if the manager is null
            // or returns some other type.
            _JobExecutionActorSystem = (actorSystemManager?.JobExecutionActorSystem) as Akka.Actor.ActorSystem;

            GlobalActorsStage.CreateIOServiceActor(_JobExecutionActorSystem, ioService as IIOServiceRaw);
            _Log?.DebugEvent(LogScenarios.initial, "Created {Event} Actor {Name}", "IOService", GlobalActorsStage.IOServiceActor?.Path.Name);

            GlobalActorsStage.CreatePCapServicesActor(_JobExecutionActorSystem);
            _Log?.DebugEvent(LogScenarios.initial, "Created {Event} Actor {Name}", "PCapService", GlobalActorsStage.IOServiceActor?.Path.Name);


            _JobExecutionParentActor = GlobalActorsStage.CreateActor<JobExecutionParentActor>(_JobExecutionActorSystem, () => new JobExecutionParentActor(), "JobsExecutionSystemRootActor");

            // Until the root processes this message, it leaves job messages unhandled.
            _JobExecutionParentActor.Tell(new InitializeJobsParent(ioService as IIOServiceRaw));
        }

        ~JobExecutionSystem()
        {
            // Terminates the whole actor system obtained from the manager, stopping every actor in
            // it, not only the ones created here.
            _JobExecutionActorSystem.Terminate();
        }

        public string ScheduleJob(JobData jobData, JobOptions jobOptions)
        {
            var log = _Log?.ForScenario(jobData.JobScenario);

            log?.DebugEvent(LogScenarios.JobExecution, "{JobName}", jobData.Identifier);

            _JobExecutionParentActor.Tell(new ScheduleJob(jobData, jobOptions));
            // Returns the caller's own identifier, not a confirmation; the name may still be
            // unknown to JobActorsMeta.
            return jobData.Identifier;
        }

        public string UpdateJob(JobData jobData)
        {
            var log = _Log?.ForScenario(jobData?.JobScenario);

            log?.DebugEvent(LogScenarios.JobExecution, "{JobName}", jobData?.Identifier);
            _JobExecutionParentActor.Tell(new UpdateJob(jobData));
            return jobData?.Identifier;
        }

        public void TryCancelJob(string jobIdentifier)
        {
            _Log?.DebugEvent(LogScenarios.CancelJob, "{JobName}", jobIdentifier);
            _JobExecutionParentActor.Tell(new TryCancelJob(jobIdentifier));
        }
    }
}
