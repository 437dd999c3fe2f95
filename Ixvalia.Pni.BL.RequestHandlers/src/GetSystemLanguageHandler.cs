/*
 * Reports the UI language of the current thread to the client as a Windows locale identifier
 * (LCID) wrapped in user-language data. It also logs the culture's English name and code. It reads
 * no request payload.
 */
using System.Globalization;
using MediatR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.ActionData;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class GetSystemLanguageHandler : RequestHandler<GetSystemLanguageRequest>
    {
        private readonly IUserManagement _userManagement;
        private EventLogger _Log;
        public GetSystemLanguageHandler(IUserManagement userManagement, ILoggerService loggerService)
        {
            _userManagement = userManagement;
            _Log = loggerService?.EventLogger?.ForClass<GetSystemLanguageHandler>()
                .ForScenario(LogScenario.UserMgmt)
                .ForSession(string.Empty);
        }

        protected override void Handle(GetSystemLanguageRequest request)
        {
            // The result follows the thread's UI culture. For example, an English (United States)
            // UI gives LCID 1033, the value the help and license handlers treat as English.
            var systemLanguage = CultureInfo.CurrentUICulture;

            UserLanguageActionData userLanguageActionData = new UserLanguageActionData()
            {
                UserLanguage = systemLanguage.LCID
            };
            var fromData = userLanguageActionData.ToTransferObjectData();

            _Log?
                .InfoEvent(LogScenarioEvent.FetchingSystemLanguageComplete, "with language {Language} with code : {Code}", systemLanguage.EnglishName, systemLanguage.LCID);
            // The third argument is always false here.
            request.ClientContext.NotifyData(fromData, 100, false);
        }
    }
}
