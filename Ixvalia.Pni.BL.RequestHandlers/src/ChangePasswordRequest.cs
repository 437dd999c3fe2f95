/*
 * Request type handled by ChangePasswordHandler; it adds no members to ApiBaseRequest.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    public class ChangePasswordRequest : ApiBaseRequest
    {
        public ChangePasswordRequest()
        {
        }
    }
}
