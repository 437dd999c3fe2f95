using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.HttpServer
{
    /// <summary>
    /// The <see cref="RunServer"/> class provides properties and methods to create a basic http server that can be
    /// used for file transfer.
    /// </summary>
    public class RunServer : IRunServer
    {
        #region Constants
        /// <summary>
        /// The size of receive buffer.
        /// </summary>
        private const int ReceiveBufferSize = 1024;
        /// <summary>
        /// The time in milliseconds that an accepted client has to send its request.
        /// </summary>
        private const int ReceiveTimeoutTime = 5000;
        /// <summary>
        /// Constant for Http.
        /// </summary>
        private const string HTTP = "HTTP";
        #endregion

        #region Private Variables

        /// <summary>
        /// This variable contains the accepted request from client.
        /// </summary>
        private Socket _IncomingRequestSocket;

        /// <summary>
        /// The thread to be used to execute a request.
        /// </summary>
        private Thread _RequestExecutionThread; 

        /// <summary>
        /// This variable contains the <see cref="EventLogger"/> object to be used by logger.
        /// </summary>
        private readonly EventLogger _Logger;
        #endregion
        #region public methods

        /// <summary>
        /// Create an instance for the server.
        /// </summary>
        public RunServer(ILoggerService loggerService)
        {
            ServerStatus = false;
            _Logger = loggerService?.EventLogger?.ForClass<RunServer>().ForScenario(LogScenario.Service);
        }

        /// <summary>
        /// This property gets the Http server.
        /// </summary>
        public TcpListener HttpServer { get; private set; }

        /// <summary>
        /// This property gets the path of the root directory.
        /// </summary>
        public string RootDirectory { get; private set; }

        /// <summary>
        /// This property gets the status of the server.
        /// </summary>
        public bool ServerStatus { get; private set; }

        /// <summary>
        /// This property gets the headers of the request received from client.
        /// </summary>
        public IDictionary<string, string> RequestHeaders { get; private set; }

        /// <summary>
        /// This property gets or sets the path of the file requested.
        /// </summary>
        private string FilePath { get; set; }

        /// <summary>
        /// This property gets or sets the Http version of the client.
        /// </summary>
        private string HttpVersion { get; set; }

        /// <summary>
        /// This method sets the configuration for the server.
        /// </summary>
        /// <param name="ip">The ip address to be used for the server.</param>
        /// <param name="port">The port to be used for the server.</param>
        /// <param name="rootDir">The directory contianing the files.</param>
        public void SetServerConfigurations(IPAddress ip, int port, string rootDir)
        {
            HttpServer = new TcpListener(ip, port);
            RootDirectory = rootDir;
        }

        /// <summary>
        /// This method starts the http server.
        /// </summary>
        public void Start()
        {
            ServerStatus = true;
            HttpServer.Start();
            var thread = new Thread(Run) {IsBackground = true};
            thread.Start();

            _Logger?.InfoEvent(LogScenarioEvent.DontCare, $@"Started Http Server {HttpServer.LocalEndpoint}");
        }

        /// <summary>
        /// This method stops the Http server.
        /// </summary>
        public void Stop()
        {
            _Logger?.InfoEvent(LogScenarioEvent.DontCare, "Shutting Down Http Server {ServerIp}", HttpServer.LocalEndpoint);
            ServerStatus = false;
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// This methods starts the server and executes a thread on every incoming client request.
        /// </summary>
        public void Run()
        {
            while (ServerStatus)
            {
                if (!HttpServer.Pending())
                    continue;
                _IncomingRequestSocket = HttpServer.AcceptSocket();
                // A client that sends nothing gets a bad request when the time is up, and the next
                // client is served.
                _IncomingRequestSocket.ReceiveTimeout = ReceiveTimeoutTime;

                if (!_IncomingRequestSocket.Connected)
                    continue;

                _Logger?.DebugEvent(LogScenarioEvent.Device, "Incoming client request from {Address}", _IncomingRequestSocket.RemoteEndPoint);

                // Identify Request type
                var request = GetRequestBuffer();
                var requestType = IdentifyRequestType(request);
                FilePath = ExtractHttpVersionAndNameFromRequest(request);

                if (!requestType.Equals(HttpRequestType.NONE))
                {
                    RequestHeaders = ExtractHeadersFromRequest(request);

                    if (FilePath == null || RequestHeaders == null)
                    {
                        requestType = HttpRequestType.NONE;
                    }
                }
                ExecuteHttpOperation(requestType);
            }
            HttpServer.Stop();
        }

        /// <summary>
        /// This method executes the Http request for the concerned client.
        /// </summary>
        /// <param name="method">The method to be executed.</param>
        private void ExecuteHttpOperation(HttpRequestType method)
        {
            switch (method)
            {
                case HttpRequestType.GET:
                    var request = new HttpGetRequest(_IncomingRequestSocket, RequestHeaders, FilePath, HttpVersion, _Logger);
                    _Logger?.DebugEvent(LogScenarioEvent.Device, "Http Get Request from {Address} for file {filePath}", _IncomingRequestSocket.RemoteEndPoint, FilePath);
                    // run a separate thread for request processing
                    _RequestExecutionThread = new Thread(request.ExecuteRequest) { IsBackground = true };
                    _RequestExecutionThread.Start();
                    return;
                case HttpRequestType.HEAD:
                    var headRequest = new HttpHeadRequest(_IncomingRequestSocket, RequestHeaders, FilePath, HttpVersion, _Logger);
                    _Logger?.DebugEvent(LogScenarioEvent.Device, "Http Get Request from {Address} for file {filePath}", _IncomingRequestSocket.RemoteEndPoint, FilePath);
                    // run a separate thread for request processing
                    _RequestExecutionThread = new Thread(headRequest.ExecuteRequest) { IsBackground = true };
                    _RequestExecutionThread.Start();
                    return;
                default:
                    _Logger?.DebugEvent(LogScenarioEvent.Device, "Invalid Http Request from {Address}", _IncomingRequestSocket.RemoteEndPoint);
                    HttpServerUtility.SendHeader(HttpVersion, HttpStatusCode.BadRequest, ref _IncomingRequestSocket, mimeType: MimeTypes.TextHtml);
                    _IncomingRequestSocket.Close();
                    return;
            }
        }

        /// <summary>
        /// This method receives the data from the client byte by byte adn returns the string equivalent.
        /// </summary>
        /// <returns> The received string from the client.</returns>
        private string GetRequestBuffer()
        {
            try
            {
                var datalist = new List<byte>();
                var buffer = new byte[ReceiveBufferSize];
                int data;
                do
                {
                    data = _IncomingRequestSocket.Receive(buffer, buffer.Length, SocketFlags.None);
                    datalist.AddRange(buffer);
                    // A full buffer with nothing more waiting ends the request, so a request of
                    // exactly 1024 bytes is not followed by a receive that never returns.
                } while (data == ReceiveBufferSize && _IncomingRequestSocket.Available > 0);

                buffer = new byte[datalist.Count];
                datalist.CopyTo(buffer);

                return System.Text.Encoding.ASCII.GetString(buffer);
                
            }
            catch (ArgumentException Ex)
            {
                _Logger?.ErrorEvent(LogScenarioEvent.Device, "Argument Exception has occured in Http Server: {Exception}", Ex);
            }
            catch (SocketException Ex)
            {
                _Logger?.ErrorEvent(LogScenarioEvent.Device, "Socket Exception has occured in Http Server: {Exception}", Ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// This method identifies the request type from the raw request string.
        /// </summary>
        /// <param name="request">The request string received from the client.</param>
        /// <returns>The enum value of Http request whether valid or invalid.</returns>
        private HttpRequestType IdentifyRequestType(string request)
        {
            HttpRequestType result;

            if (!string.IsNullOrEmpty(request))
            {
                var requestType = request.IndexOf(" ");
                if (requestType < 0)
                    return HttpRequestType.NONE;

                var type = request.Substring(0, requestType);
                if (string.IsNullOrEmpty(type))
                    return HttpRequestType.NONE;
                try
                {
                    result = (HttpRequestType)Enum.Parse(typeof(HttpRequestType), type, false);
                }
                catch (ArgumentException Ex)
                {
                    _Logger?.ErrorEvent(LogScenarioEvent.Device, "Invalid Http Request: Argument Exception occured on the Http Server: {Exception}", Ex);
                    result = HttpRequestType.NONE;
                }
            }
            else return HttpRequestType.NONE;
            return result;
        }

        /// <summary>
        /// This method extracts the Http version string and file string from the received request string.
        /// </summary>
        /// <param name="request">The request string sent by the client.</param>
        /// <returns>The file requested by the client if valid and inside the root directory, null if not.</returns>
        private string ExtractHttpVersionAndNameFromRequest(string request)
        {
            if (string.IsNullOrEmpty(request))
            {
                return null;
            }

            var firstLineEnd = request.IndexOf("\r\n");
            var versionStart = request.IndexOf(HTTP);
            var fileNameStart = request.IndexOf("/");

            if (firstLineEnd < 0)
            {
                return null;
            }
            
            if (versionStart < 0)
            {
                _Logger?.DebugEvent(LogScenarioEvent.Device, "Request does not contain Http version.");
                return null;
            }
            // A slash only in the version text means the path has none.
            if (fileNameStart < 0 || fileNameStart > versionStart)
            {
                return RootDirectory;
            }

            HttpVersion = request.Substring(versionStart, firstLineEnd - versionStart);
            var filename = request.Substring(fileNameStart, versionStart - fileNameStart).TrimEnd();
            filename = HttpUtility.UrlDecode(filename);
            var root = Path.GetFullPath(RootDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var path = Path.GetFullPath(RootDirectory + filename);
            return (path + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.Ordinal) ? path : null;
        }

        /// <summary>
        /// This method parses the string received from client and extract each header from it and
        /// returns the Dictionary containing httpheader and its values.
        /// </summary>
        /// <param name="request"> The string received from client.</param>
        /// <returns> The dictionary containing the headers and values.</returns>
        private IDictionary<string, string> ExtractHeadersFromRequest(string request)
        {
            if (string.IsNullOrEmpty(request))
            {
                return null;
            }

            var headersStart = request.IndexOf("\r\n");
            var headersEnd = request.IndexOf("\r\n\r\n");
           
            if (headersStart < 0 || headersEnd < 0)
            {
                return null;
            }

            headersStart = headersStart + "\r\n".Length;
            // A request line followed by the blank line alone has no headers, and is refused below.
            var headers = request.Substring(headersStart, Math.Max(headersEnd - headersStart, 0)).Split("\r\n", StringSplitOptions.None);
            
            if (headers == null)
            {
                _Logger?.DebugEvent(LogScenarioEvent.Device, "No headers in the Http request.");
                return null;
            }

            var dictionary = new Dictionary<string, string>();
            foreach (var header in headers)
            {
                var headerEnd = header.IndexOf(":");
                if (headerEnd > 0)
                {
                    var key = header.Substring(0, headerEnd);
                    var value = header.Substring(headerEnd + 1);
                    dictionary[key] = value;
                }
            }

            if (dictionary.Count == 0)
            {
                return null;
            }
            return dictionary;
        }
        #endregion
    }
}
