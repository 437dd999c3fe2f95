/*
 * Message with no fields of its own; its handler closes the internal servers.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class CloseInternalServerRequest : ApiBaseRequest
    {
        public CloseInternalServerRequest() : base() { }
    }
}
