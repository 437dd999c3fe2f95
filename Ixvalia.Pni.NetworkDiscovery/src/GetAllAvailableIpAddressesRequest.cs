using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// This class is to define get all available ip addresses request
    /// </summary>
    public class GetAllAvailableIpAddressesRequest : ApiBaseRequest
    {
    }
}
