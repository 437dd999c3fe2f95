using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message for unsubscribing from <see cref="IOServiceActor"/> for a specific device's result
    /// </summary>
    public class UnSubscribeDeviceNetworkResult : BaseMessage
    {
        /// <summary>
        /// Carries no device; task actors send it when they stop.
        /// </summary>
        public UnSubscribeDeviceNetworkResult()
        {

        }

    }
}
