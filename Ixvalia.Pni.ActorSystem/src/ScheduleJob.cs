using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message for scheduling a Job from a peristed state, basically will serve as a seeding for Job from DB
    /// </summary>
    public class ScheduleJob : BaseMessage
    {
        /// <summary>
        /// Persisted job data and options used to seed a scheduled job.
        /// </summary>
        public JobData JobData { get; }
        public JobOptions JobOptions { get; }

        public ScheduleJob(JobData jobData,JobOptions jobOptions )
        {
            JobData = jobData;
            JobOptions = jobOptions;
        }
    }
}
