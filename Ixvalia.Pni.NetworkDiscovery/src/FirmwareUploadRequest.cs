using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// This class is to define firmware upload request
    /// </summary>
    public class FirmwareUploadRequest : ApiBaseRequest { }
}
