using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// This class is to define get scan interfaces request
    /// </summary>
    public class GetScanInterfacesRequest : ApiBaseRequest { }
}
