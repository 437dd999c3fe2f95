/*
 * Acts as the root actor for job runs, scheduling, updating, completing and cancelling jobs on
 * request. Each scheduled job gets its own child actor from JobActorsMeta, and a record keyed by
 * the job identifier tracks that actor, its options, an active flag and start and finish times.
 * Completed jobs stay in the table until a later schedule call sweeps out those finished more than
 * 120 seconds ago, while cancelled jobs are removed at once.
 */
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.DeviceConfigurations;
using Ixvalia.Pni.Logger;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalia.Pni.JobExecutionSystem
{
    public class JobExecutionParentActor : BaseActor
    {
        /// <summary>
        /// Keyed by JobData.Identifier; the Add in ScheduleJob throws if an identifier is scheduled
        /// again while its old entry is still present.
        /// </summary>
        private readonly IDictionary<string, JobExecutionInformation> _ActiveJobs;
        public JobExecutionParentActor()
        {
            _Log = _Log?.ForClass<JobExecutionParentActor>();
            // Starts in the not-initialized behavior, so job messages go unhandled until
            // InitializeJobsParent switches to Initialized.
            Become(NotInitialized);
            _ActiveJobs = new ConcurrentDictionary<string, JobExecutionInformation>();

            // Runs in the constructor, before any job message can be processed.
            DeviceOperationActorFactory.UpDateDeviceOperations(DeviceOperationsMeta.DeviceOperations);

        }

        private void NotInitialized()
        {
            Receive<InitializeJobsParent>(msg =>
            {
                LogMessageReceived<InitializeJobsParent>();
                Become(Initialized);
            });
        }

        private void Initialized()
        {
            Receive<ScheduleJob>(msg =>
            {
                LogMessageReceived<ScheduleJob>();
                ScheduleJob(msg.JobData, msg.JobOptions);
            });

            Receive<UpdateJob>(msg =>
            {
                LogMessageReceived<UpdateJob>();
                UpdateJob(msg.JobData);
            });

            Receive<CompleteJob>(msg =>
            {
                LogMessageReceived<CompleteJob>();
                CompleteJob(msg.JobIdentifier);
            });

            Receive<TryCancelJob>(msg =>
            {
                LogMessageReceived<TryCancelJob>();
                TryCancelJob(msg.JobIdentifier);
            });
        }

        #region Private Methods

        private void ScheduleJob(JobData jobData, JobOptions jobOptions)
        {
            var log = _Log?.ForScenario(jobData.JobScenario);
            // The sweep runs only here, so finished jobs linger until the next job is scheduled.
            CleanLongFinishedJobs();
            IActorRef jobActor = Context.GetJobActor(jobData.JobName);

            JobExecutionInformation jobExecution = new JobExecutionInformation
            {
                JobActor = jobActor,
                JobOptions = jobOptions,
                IsActive = true,
                StartedTime = DateTime.Now,
                JobData = jobData
            };

            // The entry is stored even when the job name was unknown and jobActor is null.
            _ActiveJobs.Add(jobData.Identifier, jobExecution);

            log?.DebugEvent(LogScenarios.JobExecution, "Initializing and starting Job {JobName} with JobType {JopType}", jobData.Identifier, jobOptions?.JobType);

            // InitializeJobActor is sent before StartJob; Akka keeps send order between one sender
            // and one receiver, so the child is set up before it starts.
            jobActor?.Tell(new InitializeJobActor());
            jobActor?.Tell(new StartJob(jobData, jobOptions));
        }

        private void UpdateJob(JobData jobData)
        {
            // An unknown identifier is ignored without logging, as in CompleteJob and
            // TryCancelJob.
            _ActiveJobs.TryGetValue(jobData.Identifier, out JobExecutionInformation jobExecution);
            if (jobExecution != null)
            {
                var log = _Log?.ForScenario(jobExecution.JobData?.JobScenario);

                log?.InfoEvent(LogScenarios.JobExecution, "for Job {JobName}", jobData.Identifier);
                jobExecution.JobActor?.Tell(new UpdateJob(jobData));
            }
        }

        private void CompleteJob(string jobIdentifier)
        {
            _ActiveJobs.TryGetValue(jobIdentifier, out JobExecutionInformation jobExecution);
            if (jobExecution != null)
            {
                // Completion only marks the record; the child actor keeps running until
                // CleanLongFinishedJobs stops it at least 120 seconds later.
                jobExecution.IsActive = false;
                jobExecution.JobData?.CompleteJob();
                jobExecution.FinishedTime = DateTime.Now;

                var log = _Log?.ForScenario(jobExecution.JobData?.JobScenario);

                log?.InfoEvent(LogScenarios.JobExecution, "for Job {JobName}", jobExecution.JobData?.Identifier);
            }
        }

        private void TryCancelJob(string jobIdentifier)
        {
            _ActiveJobs.TryGetValue(jobIdentifier, out JobExecutionInformation jobExecution);
            if (jobExecution != null)
            {
                var log = _Log?.ForScenario(jobExecution.JobData?.JobScenario);

                log?.InfoEvent(LogScenarios.CancelJob, "for Job {JobName}", jobExecution.JobData?.Identifier);

                // The cancel request goes ahead of the PoisonPill so the child sees it before it
                // stops, and the entry is dropped right away instead of waiting for the sweep.
                jobExecution.JobActor?.Tell(new CancelJob(false));
                jobExecution.JobActor?.Tell(PoisonPill.Instance);
                _ActiveJobs.Remove(jobIdentifier);
            }
        }

        private void CleanLongFinishedJobs()
        {
            // Picks inactive entries whose FinishedTime plus 120 s is before now: a job finished
            // 130 s ago is picked, and one finished 90 s ago stays. ToList copies the matches, so
            // removing them below does not alter the collection being enumerated.
            var activeJobsToKill = _ActiveJobs.Where(activeJob => !activeJob.Value.IsActive && activeJob.Value.FinishedTime.AddSeconds(120) < DateTime.Now).ToList();
            if (activeJobsToKill.Count > 0)
            {
                for (int i = 0; i < activeJobsToKill.Count; i++)
                {
                    var jobToKill = activeJobsToKill[i];

                    _Log?.DebugEvent(LogScenarios.initial, "Killing completed Job {JobName}", jobToKill.Value?.JobData?.Identifier);
                    jobToKill.Value.JobActor.Tell(PoisonPill.Instance);
                    _ActiveJobs.Remove(jobToKill.Key);
                }
            }
        }


        #endregion
    }
}
