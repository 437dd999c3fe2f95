using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message for unsubscribinf to not particualr device but for all device results
    /// </summary>
    public class UnSubscribeAllNetworkResults : BaseMessage
    {
        /// <summary>
        /// Ends a subscription to all results.
        /// </summary>
        public UnSubscribeAllNetworkResults()
        {

        }
    }
}
