using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Ixvalia.Pni.HttpServer
{
    /// <summary>
    /// The <see cref="IRunServer"/> interface.
    /// </summary>
    public interface IRunServer
    {
        /// <summary>
        /// This property gets the server to be used for the http communication.
        /// </summary>
        TcpListener HttpServer { get; }

        /// <summary>
        /// This property gets the root directory of the server.
        /// </summary>
        string RootDirectory { get; }

        /// <summary>
        /// This property gets the server status.
        /// </summary>
        bool ServerStatus { get; }

        /// <summary>
        /// This property gets the Http headers of the request.
        /// </summary>
        IDictionary<string, string> RequestHeaders { get; }

        /// <summary>
        /// This method runs the server.
        /// </summary>
        void Run();

        /// <summary>
        /// This method sets the configuration for the server.
        /// </summary>
        /// <param name="ip">The ip address to be used for the server.</param>
        /// <param name="port">The port to be used for the server.</param>
        /// <param name="rootDir">The directory contianing the files.</param>
        void SetServerConfigurations(IPAddress ip, int port, string rootDir);
        /// <summary>
        /// This method starts the server.
        /// </summary>
        void Start();
        /// <summary>
        /// This method stop the server.
        /// </summary>
        void Stop();
    }
}
