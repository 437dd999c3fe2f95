using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.TftpServer
{
    // The RequestBase class holds what read and write requests share: a socket of its own per transfer (a new transfer id,
    // RFC 1350), the requested file, the options of RFC 2347-2349 and the frames both directions send.

    /// <summary>
    ///     Base class of the TFTP read and write requests.
    /// </summary>
    internal abstract class RequestBase : ITftpRequest
    {
        /// <summary>
        ///     Opcode and block number in front of the data of a frame.
        /// </summary>
        private const int HeaderSize = 4;

        /// <summary>
        ///     Logger used by this class.
        /// </summary>
        private readonly EventLogger _BaseLog;

        /// <summary>
        ///     Initialize, the transfer socket is bound to the server address on a free port.
        /// </summary>
        protected RequestBase(IPAddress serverIp, string fileName, IDictionary<string, int> optionalParameters,
            EventLogger logger)
        {
            FileRequested = fileName;
            OptionalParameters = optionalParameters ?? new Dictionary<string, int>();
            _BaseLog = logger?.ForClass<RequestBase>().ForScenario(LogScenario.FileServer);
            TftpSocket = new Socket(serverIp.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            TftpSocket.Bind(new IPEndPoint(serverIp, 0));
        }

        public Socket TftpSocket { get; }

        public EndPoint ServerIp => TftpSocket.LocalEndPoint;

        public string FileRequested { get; }

        public FileStream FileStream { get; protected set; }

        public IDictionary<string, int> OptionalParameters { get; }

        /// <summary>
        ///     Size of a data frame: block size (default 512) and header.
        /// </summary>
        protected int FrameSize { get; private set; } = 512 + HeaderSize;

        /// <summary>
        ///     Seconds without a frame, or bad frames in a row, after which the transfer is given up.
        /// </summary>
        protected int Timeout { get; private set; } = 5;

        /// <summary>
        ///     Wait of one socket poll in microseconds.
        /// </summary>
        protected int PollValue { get; } = 1000000;

        /// <summary>
        ///     The block number is sent as two bytes.
        /// </summary>
        protected int BlockCountModulus { get; } = 256;

        public abstract void RequestExecution();

        /// <summary>
        ///     Apply the requested options; a read request answers the transfer size with the file's length.
        /// </summary>
        protected void SetOptionalParams(bool isReadRequest)
        {
            if (OptionalParameters.TryGetValue(TftpOptionalParameters.BlockSize, out var blockSize))
                FrameSize = (OptionalParameters[TftpOptionalParameters.BlockSize] = Math.Clamp(blockSize, 8, 65464)) + HeaderSize;
            if (OptionalParameters.TryGetValue(TftpOptionalParameters.Timeout, out var timeout))
                Timeout = (OptionalParameters[TftpOptionalParameters.Timeout] = Math.Clamp(timeout, 1, 255));
            if (isReadRequest && OptionalParameters.ContainsKey(TftpOptionalParameters.TransferSize))
                OptionalParameters[TftpOptionalParameters.TransferSize] = (int)FileStream.Length;
        }

        /// <summary>
        ///     Send a frame to the client.
        /// </summary>
        /// <returns>true, if sending failed</returns>
        protected bool SendFrame(byte[] frame, EndPoint clientIp)
        {
            try
            {
                TftpSocket.SendTo(frame, clientIp);
                return false;
            }
            catch (SocketException exception)
            {
                _BaseLog?.ErrorEvent(LogScenarioEvent.FileDownload, "Sending frame failed with exception: {Exception}", exception);
                return true;
            }
        }

        /// <summary>
        ///     Receive a frame from the client.
        /// </summary>
        /// <returns>true, if receiving failed</returns>
        protected bool ReceiveFrame(ref byte[] frame, ref EndPoint clientIp, ref int bytesReceived)
        {
            try
            {
                bytesReceived = TftpSocket.ReceiveFrom(frame, ref clientIp);
                return false;
            }
            catch (SocketException exception)
            {
                _BaseLog?.ErrorEvent(LogScenarioEvent.FileDownload, "Receiving frame failed with exception: {Exception}", exception);
                return true;
            }
        }

        /// <summary>
        ///     Send an error frame; without a message the error code's name is sent.
        /// </summary>
        protected void SendErrorFrame(TftpErrorCode errorCode, EndPoint clientIp, string message)
        {
            var errorFrame = new List<byte> { 0, (byte)TftpOperation.Error, 0, (byte)errorCode };
            errorFrame.AddRange(Encoding.ASCII.GetBytes((message ?? errorCode.ToString()) + "\0"));
            SendFrame(errorFrame.ToArray(), clientIp);
        }

        /// <summary>
        ///     Send the option acknowledgement with the accepted options.
        /// </summary>
        /// <returns>true, if sending failed</returns>
        protected bool SendOptionalAcknowledgement(EndPoint clientIp)
        {
            var acknowledgementFrame = new List<byte> { 0, (byte)TftpOperation.OptionAcknowledgement };
            foreach (var option in OptionalParameters)
                acknowledgementFrame.AddRange(Encoding.ASCII.GetBytes($"{option.Key}\0{option.Value}\0"));
            return SendFrame(acknowledgementFrame.ToArray(), clientIp);
        }

        /// <summary>
        ///     Check whether the transfer ran out of time or of valid blocks, and tell the client so.
        /// </summary>
        /// <returns>true, if the transfer failed</returns>
        protected bool CheckForTransferErrors(int serverTimeOut, int blockError, EndPoint clientIp)
        {
            if (serverTimeOut < Timeout && blockError < Timeout)
                return false;

            _BaseLog?.ErrorEvent(LogScenarioEvent.FileDownloadFailed, "Transfer of {File} failed: {TimeOuts} timeouts, {BlockErrors} block errors", FileRequested, serverTimeOut, blockError);
            SendErrorFrame(TftpErrorCode.NotDefined, clientIp, "Transfer timed out.");
            return true;
        }

        /// <summary>
        ///     End the transfer: close the file if it was opened, delete a partly written file and close the socket.
        /// </summary>
        protected void EndExecution(int blockCount, bool closeFile, bool deleteFile)
        {
            if (closeFile)
                FileStream?.Close();
            if (deleteFile && File.Exists(FileRequested))
                File.Delete(FileRequested);
            TftpSocket.Close();
            _BaseLog?.InfoEvent(LogScenarioEvent.Completed, "Transfer of {File} ended after {Blocks} blocks", FileRequested, blockCount);
        }
    }
}
