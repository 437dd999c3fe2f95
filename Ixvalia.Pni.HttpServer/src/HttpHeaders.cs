namespace Ixvalia.Pni.HttpServer
{
    /// <summary>
    /// Class <see cref="HttpHeaders"/> provides constants to be used for the HTTP headers.
    /// </summary>
    public static class HttpHeaders
    {
        public const string Server = "Server";
        public const string ContentType = "Content-Type";
        public const string ContentLength = "Content-Length";
        /// <summary>
        /// Request header; in standard HTTP it pairs with Last-Modified to make a conditional GET.
        /// </summary>
        public const string IfModifiedSince = "If-Modified-Since";
        public const string LastModified = "Last-Modified";
    }
}
