using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.NetworkDiscovery;
using Ixvalia.Pni.IO.Common;
using Ixvalia.Pni.Converters;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// This class is to define flash led request.
    /// </summary>
    public class FlashLedRequest : ApiBaseRequest
    {
        
    }
}
