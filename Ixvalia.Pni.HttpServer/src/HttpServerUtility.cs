using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.HttpServer
{
    /// <summary>
    /// The <see cref="HttpServerUtility"/> class provides global utility functions to be used 
    /// throughout the Http Server.
    /// </summary>
    public static class HttpServerUtility
    {
        #region Constants

        /// <summary>
        /// The datetime format to be used for determining last modified or Request time..
        /// </summary>
        public const string DateTimeFormat = "ddd, dd MMM yyyy HH:mm:ss 'GMT'";

        /// <summary>
        /// CRLF string.
        /// </summary>
        public const string CRLF = "\r\n";

        /// <summary>
        /// The name of the server.
        /// </summary>
        private const string HttpServerName = "Ixvalia Pni Http Server";
        #endregion

        #region Public Static Methods

        /// <summary>
        /// This method sends the bytes to the client.
        /// </summary>
        /// <param name="buffer">The byres to be sent to the client.</param>
        /// <param name="clientSocket">The socket for the communication.</param>
        /// <param name="logger">The logger to be used to log the event.</param>
        public static void SendToClient(byte[] buffer, ref Socket clientSocket, EventLogger logger = null)
        {
            if (buffer == null || clientSocket == null)
            {
                logger?.ErrorEvent(LogScenarioEvent.Device, "Null buffer or socket.");
                return;
            }

            try
            {
                if (clientSocket.Connected)
                {
                    clientSocket.Send(buffer, buffer.Length, SocketFlags.None);
                    return;
                }
                logger?.ErrorEvent(LogScenarioEvent.Device, "Client has disconnected from Http Server.");
            }
            catch (SocketException Ex)
            {
                logger?.ErrorEvent(LogScenarioEvent.Device, "Socket Exception has occured in Http Server: {Exception}", Ex);
            }
        }

        /// <summary>
        /// This method sends the header to the client.
        /// </summary>
        /// <param name="httpVersion">The http version.</param>
        /// <param name="statusCode">The status code to be set in the header.</param>
        /// <param name="clientSocket">The socket for the communication.</param>
        /// <param name="contentLength">The size of the content.</param>
        /// <param name="mimeType">The type of the content.</param>
        /// <param name="additionalHeaders">Any additional headers to be set in the header.</param>
        /// <param name="logger">The logger to be used to log the event.</param>
        public static void SendHeader(string httpVersion, HttpStatusCode statusCode, ref Socket clientSocket,
            int contentLength = 0, string mimeType = MimeTypes.TextHtml, IDictionary<string, string> additionalHeaders = null, EventLogger logger = null)
        {
            if (string.IsNullOrEmpty(httpVersion) || clientSocket == null)
            {
                logger?.ErrorEvent(LogScenarioEvent.Device, "Null http version or socket.");
                return;
            }

            var response = string.Empty;
            response = response + httpVersion + " " + ((int)statusCode) + " " + statusCode + CRLF;
            response = response + HttpHeaders.Server + ": " + HttpServerName + CRLF;
            response = response + HttpHeaders.ContentType + ": " + mimeType + CRLF;
            response = response + HttpHeaders.ContentLength + ": " + contentLength + CRLF;
            if (additionalHeaders != null)
            {
                foreach (var dictionaryEntry in additionalHeaders)
                {
                    response = response + dictionaryEntry.Key + ": " + dictionaryEntry.Value + CRLF;
                }
            }
            response += CRLF;
            SendToClient(System.Text.Encoding.ASCII.GetBytes(response), ref clientSocket, logger);
        }

        /// <summary>
        /// This method configures internal server.
        /// </summary>
        /// <param name="httpServer">The internal server.</param>
        /// <param name="httpServerAddress">The ip address of the server to be of the format: "124.199.877"</param>
        /// <param name="rootDirectoryPath">The root directory containg the files.</param>
        /// <param name="httpPort">The internal port of the server.</param>
        /// <returns></returns>
        public static bool ConfigureInternalServer(IRunServer httpServer, string httpServerAddress, string rootDirectoryPath, int httpPort)
        {
            if (httpServer != null)
            {
                if (!string.IsNullOrEmpty(httpServerAddress) && !string.IsNullOrEmpty(rootDirectoryPath) && httpPort > 0)
                {
                    if (!httpServer.ServerStatus)
                    {
                        var ip = IPAddress.Parse(httpServerAddress);
                        httpServer.SetServerConfigurations(ip, httpPort, rootDirectoryPath);
                        httpServer.Start();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This method closes the internal server.
        /// </summary>
        /// <param name="httpServer">The internal server.</param>
        public static void CloseInternalServer(IRunServer httpServer)
        {
            if (httpServer != null && httpServer.ServerStatus)
            {
                httpServer.Stop();
            }
        }
        #endregion
    }
}
