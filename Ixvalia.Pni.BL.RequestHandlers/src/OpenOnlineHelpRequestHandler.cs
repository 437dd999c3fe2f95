/*
 * Opens the HTML online help with the system's default handler, choosing the German or English
 * index page from the language code in the request. Paths are built under an online-help folder
 * next to the executing assembly. Any other language code leaves the path at the assembly folder,
 * which is then opened, and an empty language name is logged.
 */
using System.IO;
using System.Reflection;
using MediatR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.ActionData;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class OpenOnlineHelpRequestHandler : RequestHandler<OpenOnlineHelpRequest>
    {
        private static readonly string GermanFilePath = Path.Combine("online-help", "OH_IXVALIA-PNI_HTML5", "de-DE", "index.html"); //German user manual path
        private static readonly string EnglishFilePath = Path.Combine("online-help", "OH_IXVALIA-PNI_HTML5", "en-En", "index.html"); //English user manual path
        private const int EnglishLcid = 1033;
        private const int GermanLcid = 1031;
        private EventLogger _Log;

        public OpenOnlineHelpRequestHandler(ILoggerService logger)
        {
            _Log = logger?.EventLogger?.ForClass<OpenOnlineHelpRequestHandler>().ForScenario(LogScenario.UserMgmt).ForSession(string.Empty);
        }

        protected override void Handle(OpenOnlineHelpRequest request)
        {
            var userData = request.Data.ToModel<UserLanguageActionData>();

            var filePath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();

            string language = string.Empty;
            if (userData.UserLanguage == GermanLcid)
            {
                // No ".." is involved, so the path is used without GetFullPath. For example,
                // C:\App\bin becomes C:\App\bin\online-help\OH_IXVALIA-PNI_HTML5\de-DE\index.html.
                filePath = Path.Combine(filePath, GermanFilePath);
                language = "German";
            }
            else if (userData.UserLanguage == EnglishLcid)
            {
                filePath = Path.Combine(filePath, EnglishFilePath);
                language = "English";
            }
            // The open call comes first; if it throws, nothing is logged.
            SystemUtility.OpenDocumentWithSystemDefault(filePath);

            _Log?
                .InfoEvent(LogScenarioEvent.OpenOnlineHelp, "with language {Language}", language);
        }
    }
}
