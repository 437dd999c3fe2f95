using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message when a <see cref="Job"/> produced results from a device action
    /// </summary>
    public class NetworkActionResult : BaseMessage
    {
        /// <summary>
        /// Wraps a result. Task actors forward it to their parent unchanged.
        /// </summary>
        public INetworkActionResultData ActionResultData { get; }
        public NetworkActionResult(INetworkActionResultData actionResultData)
        {
            ActionResultData = actionResultData;
        }
    }
}
