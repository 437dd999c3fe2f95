/*
 * Defines a request class that adds no members to ApiBaseRequest.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class BulkConfigurationRequest : ApiBaseRequest
    {
    }
}
