using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message that triggers when the <see cref="Job"/> is to be completed
    /// </summary>
    public class CompleteJob : BaseMessage
    {
        /// <summary>
        /// Identifies the job to be completed.
        /// </summary>
        public string JobIdentifier { get; }
        public CompleteJob(string jobIdentifier)
        {
            JobIdentifier = jobIdentifier;
        }
    }
}
