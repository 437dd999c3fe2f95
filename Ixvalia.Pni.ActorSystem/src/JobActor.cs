/*
 * Base state machine for job actors: NotInitialized accepts only InitializeJobActor,
 * NotStartedState waits for StartJob, and StartedState handles CancelJob and UpdateJob. Subclasses
 * supply the data transformation, processing and finishing steps. Each Become replaces the
 * previous handlers, so messages meant for another state go unhandled.
 */
using Akka.Actor;
using Akka.Dispatch;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Akka fills the Stash property for actors implementing IWithUnboundedStash, which needs the
    /// deque-based mailbox requested here.
    /// </summary>
    public abstract class JobActor : BaseActor, IWithUnboundedStash, IRequiresMessageQueue<IUnboundedDequeBasedMessageQueueSemantics>
    {
        protected JobActor()
        {
            Become(NotInitialized);
        }

        protected string JobIdentifier { get; set; }

        protected string JobScenario { get; set; }

        /// <summary>
        /// Set only when the StartJob message is handled.
        /// </summary>
        protected JobOptions JobOptions { get; private set; }

        public IStash Stash { get; set; }

        private void NotInitialized()
        {
            Receive<InitializeJobActor>(msg =>
            {
                LogMessageReceived<InitializeJobActor>();
                Become(NotStartedState);
            });
        }

        protected virtual void NotStartedState()
        {
            Receive<StartJob>(msg =>
            {
                LogMessageReceived<StartJob>();
                // Stashes this StartJob message itself; it stays there until something unstashes
                // it, and the executeStash flag from CancelJob is handed to FinishProcessing.
                Stash.Stash();
                Become(StartedState);
                // JobOptions is assigned before TransformJobData and StartProcessing because
                // subclasses read it, as BatchJobActor does for batch size and delay.
                JobOptions = msg.JobOptions;
                TransformJobData(msg.Data);
                StartProcessing();
            });
        }

        protected virtual void StartedState()
        {
            Receive<CancelJob>(msg =>
            {
                LogMessageReceived<CancelJob>();
                FinishProcessing(msg.ExecuteStash);
            });

            Receive<UpdateJob>(msg =>
            {
                LogMessageReceived<UpdateJob>();
                UpdateJobData(msg.JobData);
            });
        }

        protected abstract void UpdateJobData(JobData jobData);

        protected abstract void TransformJobData(JobData jobData);

        protected abstract void StartProcessing();

        protected abstract void FinishProcessing(bool executeStash);
    }
}
