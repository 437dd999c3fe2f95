using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message for subscribing to not particualr device but for all device results
    /// </summary>
    public class SubscribeAllNetworkResults : BaseMessage
    {
        public SubscribeAllNetworkResults()
        {

        }
    }
}
