using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.HttpServer
{
    /// <summary>
    /// The <see cref="HttpHeadRequest"/> class provides methods to execute various types of Http HEAD requests.
    /// </summary>
    internal class HttpHeadRequest : IHttpRequest
    {
        /// <summary>
        /// The socket to be used to communicate with the client.
        /// </summary>
        private Socket _RequestSocket;

        /// <summary>
        /// This variable contains the <see cref="EventLogger"/> object to be used by logger.
        /// </summary>
        private readonly EventLogger _Logger;

        /// <summary>
        /// Creates an instance of Http Head Request.
        /// </summary>
        /// <param name="requestSocket">The socket of the request made by the browser.</param>
        /// <param name="requestHeaders">The headers sent by the browser.</param>
        /// <param name="fileRequested">The file name requested by browser.</param>
        /// <param name="httpVersion">The Http version of the browser.</param>
        /// <param name="logger">The logger to be used for the request.</param>
        public HttpHeadRequest(Socket requestSocket, IDictionary<string, string> requestHeaders,
            string fileRequested, string httpVersion, EventLogger logger)
        {
            _RequestSocket = requestSocket;
            RequestHeaders = requestHeaders;
            FileRequested = fileRequested;
            HttpVersion = httpVersion;
            _Logger = logger?.ForClass<HttpHeadRequest>().ForScenario(LogScenario.Service);
        }

        /// <summary>
        /// This property gets the file being requested by the client.
        /// </summary>
        public string FileRequested { get; }

        /// <summary>
        /// This property gets the headers of the request.
        /// </summary>
        public IDictionary<string, string> RequestHeaders { get; }

        /// <summary>
        /// This property gets the version of the Http client.
        /// </summary>
        public string HttpVersion { get; }

        /// <summary>
        /// This method executes the Http HEAD request.
        /// </summary>
        public void ExecuteRequest()
        {
            var result = HttpStatusCode.ExpectationFailed;

            if (File.Exists(FileRequested))
            {
                var fileInfo = GetFileInfo(ref result);

                if (fileInfo == null || !result.Equals(HttpStatusCode.OK))
                {
                    HttpServerUtility.SendHeader(HttpVersion, HttpStatusCode.InternalServerError,
                        ref _RequestSocket, mimeType: MimeTypes.TextHtml, logger: _Logger);
                    _RequestSocket.Close();
                    return;
                }
                try
                {
                    var contentLength = (int) fileInfo.Length;
                    var lastModified = fileInfo.LastWriteTimeUtc.ToString(HttpServerUtility.DateTimeFormat, CultureInfo.InvariantCulture);

                    var additionalHeaders = new Dictionary<string, string>
                    {
                        {HttpHeaders.LastModified, lastModified}
                    };
                    HttpServerUtility.SendHeader(HttpVersion, result, ref _RequestSocket, contentLength,
                        MimeTypes.ApplicationOctetStream, additionalHeaders, _Logger);
                }
                catch (IOException Ex)
                {
                    _Logger?.ErrorEvent(LogScenarioEvent.Device, "IO Exception occured on Http Server: {Exception}", Ex);
                    HttpServerUtility.SendHeader(HttpVersion, HttpStatusCode.InternalServerError, ref _RequestSocket,
                        mimeType: MimeTypes.TextHtml, logger: _Logger);
                }
            }
            else
            {
                _Logger?.ErrorEvent(LogScenarioEvent.Device, "File transfer failed since file was not found Http Error Code: {HttpError}", HttpStatusCode.NotFound);
                HttpServerUtility.SendHeader(HttpVersion, HttpStatusCode.NotFound, ref _RequestSocket,
                    mimeType: MimeTypes.TextHtml, logger: _Logger);
            }
            _RequestSocket.Close();
        }

        /// <summary>
        /// This method returns the information about the requested file.
        /// </summary>
        /// <param name="httpStatusCode">Status of the server while trying to get information about the file requested.</param>
        /// <returns>FileInfo of the file requested.</returns>
        private FileInfo GetFileInfo(ref HttpStatusCode httpStatusCode)
        {
            try
            {
                var fileInfo = new FileInfo(FileRequested);
                httpStatusCode = HttpStatusCode.OK;
                return fileInfo;
            }
            catch (UnauthorizedAccessException Ex)
            {
                httpStatusCode = HttpStatusCode.Unauthorized;
                _Logger?.ErrorEvent(LogScenarioEvent.Device, "Unauthorized Access Exception occured on Http Server: {Exception}", Ex);
            }
            catch (PathTooLongException Ex)
            {
                _Logger?.ErrorEvent(LogScenarioEvent.Device, "Path Too Long Exception occured on Http Server: {Exception}", Ex);
                httpStatusCode = HttpStatusCode.InternalServerError;
            }
            return null;
        }
    }
}
