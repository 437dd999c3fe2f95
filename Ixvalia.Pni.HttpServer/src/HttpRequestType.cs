namespace Ixvalia.Pni.HttpServer
{
    /// <summary>
    /// This class contains the types of Http Requests.
    /// </summary>
    public enum HttpRequestType
    {
        GET,
        POST,
        PUT,
        DELETE,
        /// <summary>
        /// Per HTTP, answered like GET but without a message body.
        /// </summary>
        HEAD,
        NONE
    }
}
