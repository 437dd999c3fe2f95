using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message to start the Job execution
    /// </summary>
    public class StartJob : BaseMessage
    {
        /// <summary>
        /// Job data and options used to start execution.
        /// </summary>
        public JobData Data { get; }
        public JobOptions JobOptions { get; }
        public StartJob(JobData data, JobOptions jobOptions)
        {
            JobOptions = jobOptions;
            Data = data;
        }
    }
}
