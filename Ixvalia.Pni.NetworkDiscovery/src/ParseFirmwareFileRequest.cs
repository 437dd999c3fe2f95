/*
 * Request type for parsing a firmware file, with no members beyond its base class.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class ParseFirmwareFileRequest : ApiBaseRequest
    {
        public ParseFirmwareFileRequest()
        {

        }
    }
}
