/*
 * Changes the password of a user and returns the outcome to the client. The request payload
 * becomes change-password data, the user management service applies it, and its status is
 * serialized and sent back with the third argument set to true whatever the status is.
 */
using MediatR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Converters;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    internal class ChangePasswordHandler : RequestHandler<ChangePasswordRequest>
    {
        private readonly IUserManagement _userManagement;

        public ChangePasswordHandler(IUserManagement userManagement)
        {
            _userManagement = userManagement;
        }
       
        protected override void Handle(ChangePasswordRequest request)
        {
            ChangePasswordActionData actionData = request.Data.ToModel<ChangePasswordActionData>();
            PniStatus result = _userManagement.ChangePassword(actionData);
            request.ClientContext.NotifyData(result.ToTransferObjectData(), 100, true);
        }
    }
}
