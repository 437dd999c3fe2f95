/*
 * Opens a license or guideline document in the system's default viewer, chosen by the document
 * type and language code in the request. Paths are resolved from the folder of the executing
 * assembly, one level up, into a SoftwareAgreement folder. German (1031) and English (1033) have
 * separate files for the OSS and security guidelines documents. Both languages use the same LGPL
 * path. For any other language, or a document type with no case, filePath stays the assembly
 * folder and that folder is passed to OpenDocumentWithSystemDefault.
 */
using System.IO;
using System.Reflection;
using MediatR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.ActionData;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class OpenLicenseAgreementRequestHandler : RequestHandler<OpenLicenseAgreementRequest>
    {
        /// <summary>
        /// Each path starts with ".." so that, once combined with the assembly folder and
        /// normalized by GetFullPath, it points into a sibling SoftwareAgreement folder.
        /// </summary>
        private static readonly string OssLicenseEnglishFilePath = Path.Combine("..", "SoftwareAgreement", "OSS_IXVALIA-PNI_76.pdf"); //OSS license agreement path
        private static readonly string OssLicenseGermanFilePath = Path.Combine("..", "SoftwareAgreement", "OSS_IXVALIA-PNI_0.pdf"); //OSS license agreement path
        private static readonly string SecurityGuidelinesEnglishFilePath = Path.Combine("..", "SoftwareAgreement", "License_76.pdf"); //Security guidelines license agreement path
        private static readonly string SecurityGuideLinesGermanFilePath = Path.Combine("..", "SoftwareAgreement", "License_0.pdf"); //Security guidelines license agreement path
        private static readonly string GplFilePath = Path.Combine("..", "SoftwareAgreement", "LGPL"); //GPL license agreement path
        /// <summary>
        /// Windows locale identifiers: 1033 is English (United States) and 1031 is German
        /// (Germany).
        /// </summary>
        private const int EnglishLcid = 1033;
        private const int GermanLcid = 1031;
        private EventLogger _Log;

        public OpenLicenseAgreementRequestHandler(ILoggerService logger)
        {
            _Log = logger?.EventLogger?.ForClass<OpenLicenseAgreementRequestHandler>().ForScenario(LogScenario.UserMgmt).ForSession(string.Empty);
        }

        protected override void Handle(OpenLicenseAgreementRequest request)
        {
            var userData = request.Data.ToModel<SoftwareAgreementActionData>();
            // Base folder. For example, an assembly at C:\App\bin\X.dll gives C:\App\bin. With
            // SecurityGuideLinesGermanFilePath, GetFullPath turns
            // C:\App\bin\..\SoftwareAgreement\License_0.pdf into
            // C:\App\SoftwareAgreement\License_0.pdf.
            var filePath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();

            if (userData.UserLanguage == GermanLcid)
            {
                switch (userData.DocumentType)
                {
                    case AgreementDocumentType.Oss:
                        filePath = Path.GetFullPath(Path.Combine(filePath, OssLicenseGermanFilePath));
                        break;
                    case AgreementDocumentType.SecurityGuidelines:
                        filePath = Path.GetFullPath(Path.Combine(filePath, SecurityGuideLinesGermanFilePath));
                        break;
                    // Gpl resolves to GplFilePath in both languages, a path with no file
                    // extension.
                    case AgreementDocumentType.Gpl:
                        filePath = Path.GetFullPath(Path.Combine(filePath, GplFilePath));
                        break;
                }
            }
            else if (userData.UserLanguage == EnglishLcid)
            {
                switch (userData.DocumentType)
                {
                    case AgreementDocumentType.Oss:
                        filePath = Path.GetFullPath(Path.Combine(filePath, OssLicenseEnglishFilePath));
                        break;
                    case AgreementDocumentType.SecurityGuidelines:
                        filePath = Path.GetFullPath(Path.Combine(filePath, SecurityGuidelinesEnglishFilePath));
                        break;
                    case AgreementDocumentType.Gpl:
                        filePath = Path.GetFullPath(Path.Combine(filePath, GplFilePath));
                        break;
                }
            }
            // Logged before the open call, so the entry is written even if opening the document
            // throws.
            _Log?
                .InfoEvent(LogScenarioEvent.OpenLicenseAgreement, "{DocumentName} with Language {Language}", userData.DocumentType, userData.UserLanguage);
            SystemUtility.OpenDocumentWithSystemDefault(filePath);
        }
    }
}
