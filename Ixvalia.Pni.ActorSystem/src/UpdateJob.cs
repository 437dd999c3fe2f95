using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message for updating a specific Job while in execution
    /// </summary>
    public class UpdateJob : BaseMessage
    {
        /// <summary>
        /// New data for a job that is already running.
        /// </summary>
        public JobData JobData { get; }
        public UpdateJob(JobData jobData)
        {
            JobData = jobData;
        }
    }
}
