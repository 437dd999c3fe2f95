using System.Collections.Generic;

namespace Ixvalia.Pni.HttpServer
{
    /// <summary>
    /// The <see cref="IHttpRequest"/> interface provides method and properties to execute an Http request.
    /// </summary>
    public interface IHttpRequest
    {
        /// <summary>
        /// This property gets the file requested by the client
        /// </summary>
        string FileRequested { get; }

        /// <summary>
        /// This property gets the headers sent by the client
        /// </summary>
        IDictionary<string, string> RequestHeaders { get; }

        /// <summary>
        /// This property gets the Http version of the client.
        /// </summary>
        string HttpVersion { get; }
        /// <summary>
        /// This method executes the Http Request.
        /// </summary>
        void ExecuteRequest();
    }
}
