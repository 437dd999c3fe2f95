using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.TftpServer
{
    // The ListenServer waits on the server endpoint for read and write requests (RFC 1350) and runs each one on a thread
    // of its own, with the requested file under the root directory. Only the options in TftpOptionalParameters are kept.

    /// <summary>
    ///     TFTP server of the internal file transfers.
    /// </summary>
    public class ListenServer : IListenServer
    {
        /// <summary>
        ///     Wait of one socket poll in microseconds, so that a shutdown ends the listen thread.
        /// </summary>
        private const int PollValue = 200000;

        /// <summary>
        ///     Logger handed to the requests.
        /// </summary>
        private readonly EventLogger _RequestLogger;

        /// <summary>
        ///     Logger used by this class.
        /// </summary>
        private readonly EventLogger _Log;

        /// <summary>
        ///     Initialize.
        /// </summary>
        public ListenServer(ILoggerService loggerService)
        {
            _RequestLogger = loggerService?.EventLogger;
            _Log = _RequestLogger?.ForClass<ListenServer>().ForScenario(LogScenario.FileServer);
        }

        public event Action<string, int> _ProgressStatus;

        public bool ServerStatus { get; set; }

        public Socket ListenSocket { get; set; }

        public string FilePath { get; set; }

        public EndPoint ServerIp { get; set; }

        public string RootFilePath { get; set; }

        public void SetServerIp(IPAddress serverIp, int port, string rootDir)
        {
            ServerIp = new IPEndPoint(serverIp, port);
            RootFilePath = rootDir;
        }

        public void Start()
        {
            ListenSocket = new Socket(ServerIp.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            ListenSocket.Bind(ServerIp);
            ServerStatus = true;
            new Thread(ListenThread) { IsBackground = true }.Start();
            _Log?.InfoEvent(LogScenarioEvent.StartedInternalFileServer, "Started TFTP server {ServerIp} on {Root}", ServerIp, RootFilePath);
        }

        public void Shutdown()
        {
            ServerStatus = false;
            ListenSocket?.Close();
            _Log?.InfoEvent(LogScenarioEvent.StoppedInternlFileServer, "Shutting down TFTP server {ServerIp}", ServerIp);
        }

        public void ListenThread()
        {
            var listenSocket = ListenSocket;
            var requestFrame = new byte[1024];
            while (ServerStatus && listenSocket == ListenSocket)
            {
                try
                {
                    if (!listenSocket.Poll(PollValue, SelectMode.SelectRead))
                        continue;
                    EndPoint clientIp = new IPEndPoint(IPAddress.Any, 0);
                    var request = CreateRequest(requestFrame, listenSocket.ReceiveFrom(requestFrame, ref clientIp), clientIp);
                    if (request != null)
                        new Thread(request.RequestExecution) { IsBackground = true }.Start();
                }
                catch (Exception exception) when (exception is SocketException || exception is ObjectDisposedException)
                {
                    if (ServerStatus)
                        _Log?.ErrorEvent(LogScenarioEvent.CouldNotStartInternalFileServer, "Receiving request failed with exception: {Exception}", exception);
                }
            }
        }

        /// <summary>
        ///     Create the read or write request of a received frame: opcode, file name, mode and options, each ended by 0.
        /// </summary>
        /// <returns>null, if the frame is no read or write request</returns>
        private ITftpRequest CreateRequest(byte[] frame, int length, EndPoint clientIp)
        {
            var operation = length < 4 || frame[0] != 0 ? TftpOperation.InvalidRequest : (TftpOperation)frame[1];
            if (operation != TftpOperation.Read && operation != TftpOperation.Write)
            {
                _Log?.ErrorEvent(LogScenarioEvent.RequestDataInvalid, "Ignored frame {Operation} from {Client}", operation, clientIp);
                return null;
            }

            var fields = Encoding.ASCII.GetString(frame, 2, length - 2).Split('\0');
            var optionalParameters = new Dictionary<string, int>();
            for (var index = 2; index + 1 < fields.Length; index += 2)
            {
                var name = fields[index].ToLowerInvariant();
                if ((name == TftpOptionalParameters.BlockSize || name == TftpOptionalParameters.Timeout ||
                     name == TftpOptionalParameters.TransferSize) && int.TryParse(fields[index + 1], out var value))
                    optionalParameters[name] = value;
            }

            FilePath = Path.Combine(RootFilePath, fields[0].TrimStart('/', '\\'));
            _Log?.InfoEvent(LogScenarioEvent.RequestProcessing, "{Operation} request from {Client} for {File}", operation, clientIp, FilePath);
            var serverIp = ((IPEndPoint)ServerIp).Address;
            if (operation == TftpOperation.Read)
                return new ReadRequest(serverIp, clientIp, FilePath, optionalParameters, _RequestLogger,
                    (client, progress) => _ProgressStatus?.Invoke(client, progress));
            return new WriteRequest(serverIp, clientIp, FilePath, optionalParameters, _RequestLogger);
        }
    }
}
