/*
 * Returns the stored language of the requesting user, named by the client context. User management
 * reports the language through an out parameter and returns a status. On success the language is
 * wrapped in user-language data and sent. Otherwise the status itself is sent, with the third
 * argument set to true.
 */
using System;
using MediatR;
using Ixvalia.Pni.Core.Interfaces.ActionData;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Converters;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class GetUserLanguageHandler : RequestHandler<GetUserLanguageRequest>
    {
        private readonly IUserManagement _userManagement;

        public GetUserLanguageHandler(IUserManagement userManagement)
        {
            _userManagement = userManagement;
        }

        /// <summary>
        /// </summary>
        /// <param name="request"> the client request</param> 
        protected override void Handle(GetUserLanguageRequest request)
        {
            var userName = request.ClientContext.UserData.UserName;

            PniStatus result;
            int userLang;
            result = _userManagement.GetUserLanguage(userName, out userLang);

            // This object is built before the status is checked. On failure it holds whatever the
            // service assigned to the out parameter and is not sent.
            UserLanguageActionData userLanguageActionData = new UserLanguageActionData()
            {
                UserLanguage = userLang
            };
            string fromData;
            var errorOccured = false;

            if (result.Status.Equals(Status.Success))
            {
                fromData = userLanguageActionData.ToTransferObjectData();
            }
            else
            {
                fromData = result.ToTransferObjectData();
                errorOccured = true;
            }
            request.ClientContext.NotifyData(fromData, 100, errorOccured);
        }
    }
}
