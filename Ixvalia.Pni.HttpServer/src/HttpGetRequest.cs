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
    /// The <see cref="HttpGetRequest"/> class provides methods to execute various types of Http GET requests.
    /// </summary>
    internal class HttpGetRequest : IHttpRequest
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
        /// Creates an instance of Http Get Request.
        /// </summary>
        /// <param name="requestSocket">The socket of the request made by the browser.</param>
        /// <param name="requestHeaders">The headers sent by the browser.</param>
        /// <param name="fileRequested">The file name requested by browser.</param>
        /// <param name="httpVersion">The Http version of the browser.</param>
        /// <param name="logger">The logger to be used for the request.</param>
        public HttpGetRequest(Socket requestSocket, IDictionary<string, string> requestHeaders,
            string fileRequested, string httpVersion, EventLogger logger)
        {
            _RequestSocket = requestSocket;
            RequestHeaders = requestHeaders;
            FileRequested = fileRequested;
            HttpVersion = httpVersion;
            _Logger = logger?.ForClass<HttpGetRequest>().ForScenario(LogScenario.Service);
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
        /// This method executes the Http GET request.
        /// </summary>
        public void ExecuteRequest()
        {
            if (File.Exists(FileRequested))
            {
                if (RequestHeaders.ContainsKey(HttpHeaders.IfModifiedSince))
                {
                    _Logger?.DebugEvent(LogScenarioEvent.Device, "{RequestType} request", HttpHeaders.IfModifiedSince);

                    var modifiedDate = string.Empty;
                    var statusCode = HttpStatusCode.BadRequest;
                    var result = CheckIfFileIsModified(ref modifiedDate, ref statusCode);

                    if (!statusCode.Equals(HttpStatusCode.OK))
                    {
                        HttpServerUtility.SendHeader(HttpVersion, statusCode, ref _RequestSocket,
                            mimeType: MimeTypes.TextHtml);
                        _RequestSocket.Close();
                        return;
                    }

                    if (result)
                    {
                        _Logger?.DebugEvent(LogScenarioEvent.Device, "File has been modified.");
                        var additionalHeaders = new Dictionary<string, string>
                        {
                            {HttpHeaders.LastModified, modifiedDate}
                        };
                        SendFile(additionalHeaders);
                    }
                    else
                    {
                        _Logger?.DebugEvent(LogScenarioEvent.Device, $"File is not modified");
                        HttpServerUtility.SendHeader(HttpVersion, HttpStatusCode.NotModified, ref _RequestSocket,
                            mimeType: MimeTypes.TextHtml, logger: _Logger);
                    }
                }
                else
                {
                    _Logger?.DebugEvent(LogScenarioEvent.Device, $"File read request");
                    SendFile();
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
        /// This method reads the file specified by the client and reads it to the specified byte buffer.
        /// </summary>
        /// <param name="bytesReadFromFile"> Size of the file being transferred.</param>
        /// <param name="fileReadResult">The status of the Http Request.</param>
        /// <returns>List of bytes read from the file.</returns>
        private byte[] ReadFile(ref int bytesReadFromFile, ref HttpStatusCode fileReadResult)
        {
            try
            {
                var file = File.OpenRead(FileRequested);
                var bytesToSend = new byte[file.Length];
                var reader = new BinaryReader(file);
                bytesReadFromFile = reader.Read(bytesToSend, 0, bytesToSend.Length);
                reader.Close();
                file.Close();
                fileReadResult = HttpStatusCode.OK;
                return bytesToSend;
            }
            catch (UnauthorizedAccessException Ex)
            {
                fileReadResult = HttpStatusCode.Unauthorized;
                _Logger?.ErrorEvent(LogScenarioEvent.Device, $"File transfer failed due to Unauthorized Access Exception: {{Exception}}", Ex);
            }
            catch (IOException Ex)
            {
                fileReadResult = HttpStatusCode.InternalServerError;
                _Logger?.ErrorEvent(LogScenarioEvent.Device, $"File transfer failed due to Io Exception: {{Exception}}", Ex);
            }
            return null;
        }

        /// <summary>
        /// This method checks if the file has been modified since the client's specified date in "If-Modified-Since" header.
        /// </summary>
        /// <param name="modifiedDate">The last modified date of the file on the server.</param>
        /// <param name="statusCode">Status of the server trying to get the last modified date of file.</param>
        /// <returns>True if the file has been modified, false if not.</returns>
        private bool CheckIfFileIsModified(ref string modifiedDate, ref HttpStatusCode statusCode)
        {
            try
            {
                var requestedDate = RequestHeaders[HttpHeaders.IfModifiedSince];

                if (string.IsNullOrEmpty(requestedDate) || string.IsNullOrWhiteSpace(requestedDate))
                {
                    _Logger?.ErrorEvent(LogScenarioEvent.Device, "File transfer failed since {Header} header value is invalid.", HttpHeaders.IfModifiedSince);
                    statusCode = HttpStatusCode.BadRequest;
                    return false;
                }

                var lastModified = File.GetLastWriteTime(FileRequested);
                lastModified = new DateTime(lastModified.Year, lastModified.Month, lastModified.Day, lastModified.Hour,
                    lastModified.Minute, lastModified.Second, 0, lastModified.Kind);

                modifiedDate = lastModified.ToUniversalTime()
                    .ToString(HttpServerUtility.DateTimeFormat, CultureInfo.InvariantCulture);

                if (DateTime.Parse(requestedDate, CultureInfo.InvariantCulture) < lastModified)
                {
                    statusCode = HttpStatusCode.OK;
                    return true;
                }
                statusCode = HttpStatusCode.OK;
            }
            catch (FormatException Ex)
            {
                _Logger?.ErrorEvent(LogScenarioEvent.Device, $"File transfer failed due to Format Exception: {{Exception}}", Ex);
                statusCode = HttpStatusCode.InternalServerError;
            }
            catch (UnauthorizedAccessException Ex)
            {
                _Logger?.ErrorEvent(LogScenarioEvent.Device, $"File transfer failed due to Unauthorized Access Exception: {{Exception}}", Ex);
                statusCode = HttpStatusCode.Unauthorized;
            }
            return false;
        }

        /// <summary>
        /// This method sends the file is client requsted a file.
        /// </summary>
        private void SendFile(IDictionary<string, string> additionalHeaders = null)
        {
            var fileReadResult = HttpStatusCode.ExpectationFailed;
            var bytesReadFromFile = 0;

            var buffer = ReadFile(ref bytesReadFromFile, ref fileReadResult);

            if (!fileReadResult.Equals(HttpStatusCode.OK) || buffer == null)
            {
                HttpServerUtility.SendHeader(HttpVersion, fileReadResult, ref _RequestSocket,
                    mimeType: MimeTypes.TextHtml, logger: _Logger);
                return;
            }

            HttpServerUtility.SendHeader(HttpVersion, fileReadResult, ref _RequestSocket, bytesReadFromFile,
                MimeTypes.ApplicationOctetStream, additionalHeaders, _Logger);
            HttpServerUtility.SendToClient(buffer, ref _RequestSocket, _Logger);
        }
    }
}
