namespace Ixvalia.Pni.Core.Interfaces.Models
{
    /// <summary>
    /// supported document types 
    /// </summary>
    public enum AgreementDocumentType
    {
        /// <summary>
        /// Unsuppped document 
        /// </summary>
        None,
        /// <summary>
        /// OSL license 
        /// </summary>
        OssLicense,
        /// <summary>
        /// Security guidelines
        /// </summary>
        SecurityGuideLines,
        /// <summary>
        /// gpls sources 
        /// </summary>
        GplSources,
        // Names OpenLicenseAgreementRequestHandler uses for these documents.
        Oss = OssLicense,
        SecurityGuidelines = SecurityGuideLines,
        Gpl = GplSources
    }
}
