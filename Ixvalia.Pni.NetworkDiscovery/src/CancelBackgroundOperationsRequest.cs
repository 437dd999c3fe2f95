/*
 * Message with no fields of its own; its handler cancels background operations.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class CancelBackgroundOperationsRequest : ApiBaseRequest
    {
        public CancelBackgroundOperationsRequest()
        {

        }
    }
}
