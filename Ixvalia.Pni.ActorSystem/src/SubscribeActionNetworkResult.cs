using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message for subscribing to <see cref="IOServiceActor"/> for a specific action's result
    /// </summary>
    public class SubscribeActionNetworkResult : BaseMessage
    {
        /// <summary>
        /// Results are filtered by this action name.
        /// </summary>
        public string ActionName { get; }
        public SubscribeActionNetworkResult(string actionName)
        {
            ActionName = actionName;
        }
    }
}
