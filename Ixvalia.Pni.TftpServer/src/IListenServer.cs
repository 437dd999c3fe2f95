using System;
using System.Net;
using System.Net.Sockets;

namespace Ixvalia.Pni.TftpServer
{
    /// <summary>
    /// TftpServerUtility reads ServerStatus to decide whether Start is skipped because the server
    /// already runs, and whether Shutdown is called. An implementation should therefore keep it
    /// true only while it is listening. SetServerIp is always called before Start.
    /// </summary>
    public interface IListenServer
    {
        /// <summary>
        /// To trigger the progress status. This has to be delegated by consumers
        /// </summary>
        event Action<string, int> _ProgressStatus;

        /// <summary>
        /// Maintain server status and be used by app and other services.
        /// </summary>
        bool ServerStatus { get; set; }

        /// <summary>
        /// TftpServer socket which is used internally.
        /// </summary>
        Socket ListenSocket { get; set; }

        /// <summary>
        /// File path to be added
        /// </summary>
        string FilePath { get; set; }

        /// <summary>
        /// Server endpoint details 
        /// </summary>
        EndPoint ServerIp { get; set; }

        /// <summary>
        /// Default file path to be added 
        /// </summary>
        string RootFilePath { get; set; }

        /// <summary>
        /// DO background thread operations to listen the TFTP server
        /// </summary>
        void ListenThread();

        /// <summary>
        /// Setting up server IP as string
        /// </summary>
        /// <param name="serverIp">Server IP</param>
        /// <param name="port">Server port number</param>
        /// <param name="rootDir">root directory path as string</param>
        void SetServerIp(IPAddress serverIp, int port, string rootDir);

        /// <summary>
        /// Start TFTP server working on background threads
        /// </summary>
        void Start();

        /// <summary>
        /// Shutdown the server connection while done with the TFTP transfer.
        /// </summary>
        void Shutdown();
    }
}
