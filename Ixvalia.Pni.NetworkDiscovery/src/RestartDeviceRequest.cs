/*
 * Request type dispatched to RestartDeviceHandler; it adds nothing to its base.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class RestartDeviceRequest : ApiBaseRequest
    {
        public RestartDeviceRequest()
        {
            
        }
    }
}
