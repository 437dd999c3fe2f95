using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Clean up message when all operations are completed
    /// </summary>
    public class DeviceOperationsCompleted : BaseMessage
    {
        /// <summary>
        /// Identifier of what finished, used for clean-up.
        /// </summary>
        public string Identifier { get; }
        public DeviceOperationsCompleted(string identifier)
        {
            Identifier = identifier;
        }
    }
}
