/*
 * Message with no fields of its own; its handler reads export settings from Data.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class ExportViewRequest : ApiBaseRequest
    {
        public ExportViewRequest()
        {

        }
    }
}
