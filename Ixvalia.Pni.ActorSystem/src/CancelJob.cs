using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message that defines if a <see cref="Job"/> has to be canceled
    /// </summary>
    public class CancelJob : BaseMessage
    {
        /// <summary>
        /// ExecuteStash defaults to false when not given.
        /// </summary>
        public bool ExecuteStash { get; }
        public CancelJob(bool executeStash = false)
        {
            ExecuteStash = executeStash;
        }
    }
}
