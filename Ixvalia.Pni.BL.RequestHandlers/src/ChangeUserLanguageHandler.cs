/*
 * Changes the stored language of the user who sent the request. The user name comes from the
 * client context and the language code from the request payload. The status returned by user
 * management is sent back to the client.
 */
using MediatR;
using Ixvalia.Pni.Core.Interfaces.ActionData;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Converters;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class ChangeUserLanguageHandler : RequestHandler<ChangeUserLanguageRequest>
    {
        private readonly IUserManagement _userManagement;

        public ChangeUserLanguageHandler(IUserManagement userManagement)
        {
            _userManagement = userManagement;
        }

        /// <summary>
        /// </summary>
        /// <param name="request"> the client request</param>
        protected override void Handle(ChangeUserLanguageRequest request)
        {
            var userName = request.ClientContext.UserData.UserName;
            var userLanguageActionData = request.Data.ToModel<UserLanguageActionData>();
            PniStatus result = _userManagement.ChangeUserLanguage(userName, userLanguageActionData.UserLanguage);
            // The third argument is false when the payload marks the change as happening at
            // application startup, and true otherwise.
            request.ClientContext.NotifyData(result.ToTransferObjectData(), 100, !userLanguageActionData.IsOnAppStartup);
        }
    }
}
