namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    ///     This class contains the language Information
    /// </summary>
    public class UserLanguage
    {
        /// <summary>
        /// Numeric Windows language ID that matches LanguageCode.
        /// </summary>
        public int LanguageLcid { get; set; }

        /// <summary>
        ///     Language Code. Multilingual User Interface Language Pack  (MUI)
        ///     supported Language Code Identifier will be 5 Characters like "en-US","de-DE"
        /// </summary>
        public string LanguageCode { get; set; }

        /// <summary>
        ///     Selected or Configured Language, this field is used to hold the User selected or Configured language.
        /// </summary>
        public string LanguageName { get; set; }
    }
}
