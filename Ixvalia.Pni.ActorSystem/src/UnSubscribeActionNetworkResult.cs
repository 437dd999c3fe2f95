using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message for unsubscribing the <see cref="IOServiceActor"/> for a specific action's result
    /// </summary>
    public class UnSubscribeActionNetworkResult : BaseMessage
    {
        /// <summary>
        /// Carries no action name; the sender identifies the subscription.
        /// </summary>
        public UnSubscribeActionNetworkResult()
        {

        }

    }
}
