/*
 * Adds an agreement document type to the inherited language number and startup flag.
 */
using Ixvalia.Pni.Core.Interfaces.Models;


namespace Ixvalia.Pni.Core.Interfaces.ActionData
{
    public class SoftwareAgreementActionData : UserLanguageActionData
    {
        public AgreementDocumentType DocumentType { get; set; }
    }
}
