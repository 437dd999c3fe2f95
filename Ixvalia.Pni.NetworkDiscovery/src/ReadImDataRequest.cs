/*
 * Request type named ReadImDataRequest, with no members beyond its base class.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class ReadImDataRequest : ApiBaseRequest
    {
        public ReadImDataRequest()
        {

        }
    }

}
