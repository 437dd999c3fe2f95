using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message requesting to check the cancel status on <see cref="Job"/>. If the Job is in executing or not yet started, it gets canceled. If not the reeust is invalid
    /// </summary>
    public class TryCancelJob : BaseMessage
    {
        /// <summary>
        /// Identifies the job to try to cancel; cancellation depends on its current state.
        /// </summary>
        public string JobIdentifier { get; }
        public TryCancelJob(string jobIdentifier)
        {
            JobIdentifier = jobIdentifier;
        }
    }
}
