/*
 * Message with no fields of its own; CheckConnectionHandler reads devices from its Data.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class CheckConnectionRequest : ApiBaseRequest
    {
        public CheckConnectionRequest()
        {

        }
    }
}
