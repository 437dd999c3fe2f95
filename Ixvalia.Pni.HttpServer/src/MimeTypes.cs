namespace Ixvalia.Pni.HttpServer
{
    /// <summary>
    /// Class <see cref="MimeTypes"/> provides constants to be used for the Mime header.
    /// </summary>
    public static class MimeTypes
    {
        /// <summary>
        /// Constant for byte array.
        /// </summary>
        public const string ApplicationOctetStream = "application/octetstream";

        /// <summary>
        /// Constant for text.
        /// </summary>
        public const string TextHtml = "text/html";
    }
}
