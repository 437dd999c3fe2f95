using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message for subscribing to <see cref="IOServiceActor"/> for a specific device's result
    /// </summary>
    public class SubscribeDeviceNetworkResult : BaseMessage
    {
        public string SessionIdentifier { get; }
        public string DeviceIdentifier { get; }

        /// <summary>
        /// Note the argument order: the device comes first, then the session.
        /// </summary>
        public SubscribeDeviceNetworkResult(string deviceIdentifier,string sessionIdentifier)
        {
            DeviceIdentifier = deviceIdentifier;
            SessionIdentifier = sessionIdentifier;
        }
    }
}
