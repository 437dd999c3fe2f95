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
    // The ReadRequest class sends a file to a client (a device fetching a file or firmware image) using the trivial file
    // transfer protocol (RFC 1350). Each data block is sent again until its acknowledgement arrives or the timeout is reached.
    // A block with less data than the block size ends the file. The progress is reported with the client's address.

    /// <summary>
    ///     This class is used to send a file to the client
    /// </summary>
    internal class ReadRequest : RequestBase
    {
        /// <summary>
        ///     Logger used by this request.
        /// </summary>
        private readonly EventLogger _Log;

        /// <summary>
        ///     Reports the client's address and the percentage sent.
        /// </summary>
        private readonly Action<string, int> _ProgressStatus;

        /// <summary>
        ///     The client's <see cref="EndPoint" /> is passed by the listen thread
        /// </summary>
        private EndPoint _ClientIp;

        /// <summary>
        ///     Frame received from the client (acknowledgement or error).
        /// </summary>
        private byte[] _ReceivedFrame = new byte[516];

        /// <summary>
        ///     Initialize.
        /// </summary>
        public ReadRequest(IPAddress serverIp, EndPoint clientIp, string fileName,
            IDictionary<string, int> optionalParameters, EventLogger logger, Action<string, int> progressStatus)
            : base(serverIp, fileName, optionalParameters, logger)
        {
            _ClientIp = clientIp;
            _ProgressStatus = progressStatus;
            _Log = logger?.ForClass<ReadRequest>().ForScenario(LogScenario.FilesUpload);
        }

        /// <summary>
        ///     Request client method.
        /// </summary>
        public override void RequestExecution()
        {
            if (!File.Exists(FileRequested))
            {
                SendErrorFrame(TftpErrorCode.FileNotFound, _ClientIp, null);
                _Log?.ErrorEvent(LogScenarioEvent.FileDownloadFailed, "Read request for missing file {File}", FileRequested);
                EndExecution(0, false, false);
                return;
            }

            try
            {
                FileStream = File.OpenRead(FileRequested);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                SendErrorFrame(TftpErrorCode.NotAccessible, _ClientIp, null);
                _Log?.ErrorEvent(LogScenarioEvent.FileDownloadFailed, "Opening file failed with exception: {Exception}", exception);
                EndExecution(0, false, false);
                return;
            }

            SetOptionalParams(true);
            var blockCount = 0;
            var lastProgress = -1;
            var failed = OptionalParameters.Count > 0 && SendAndWaitForAcknowledgement(() => SendOptionalAcknowledgement(_ClientIp), 0);
            var dataFrame = new byte[FrameSize];
            var bytesRead = FrameSize - 4;

            /*Send blocks until one is shorter than the block size*/
            while (!failed && bytesRead == FrameSize - 4)
            {
                blockCount++;
                bytesRead = FileStream.ReadAtLeast(dataFrame.AsSpan(4), FrameSize - 4, false);
                dataFrame[1] = (byte)TftpOperation.Data;
                dataFrame[2] = (byte)(blockCount >> 8);
                dataFrame[3] = (byte)(blockCount % BlockCountModulus);
                var frame = dataFrame[..(bytesRead + 4)];
                failed = SendAndWaitForAcknowledgement(() => SendFrame(frame, _ClientIp), blockCount);

                var progress = FileStream.Length == 0 ? 100 : (int)(FileStream.Position * 100 / FileStream.Length);
                if (!failed && progress != lastProgress)
                    _ProgressStatus?.Invoke(((IPEndPoint)_ClientIp).Address.ToString(), lastProgress = progress);
            }

            if (!failed)
                _Log?.InfoEvent(LogScenarioEvent.FileDownloadSuccess, "The file transfer was successful!");
            EndExecution(blockCount, true, false);
        }

        /// <summary>
        ///     Send a frame and wait for the acknowledgement of its block; the frame is sent again after each poll without answer.
        /// </summary>
        /// <returns>true, if the transfer failed</returns>
        private bool SendAndWaitForAcknowledgement(Func<bool> sendFrame, int blockCount)
        {
            var serverTimeOut = 0;
            var blockError = 0;
            var bytesReceived = 0;
            if (sendFrame())
                return true;

            while (!CheckForTransferErrors(serverTimeOut, blockError, _ClientIp))
            {
                if (!TftpSocket.Poll(PollValue, SelectMode.SelectRead))
                {
                    if (++serverTimeOut < Timeout && sendFrame())
                        return true;
                    continue;
                }

                if (ReceiveFrame(ref _ReceivedFrame, ref _ClientIp, ref bytesReceived))
                    return true;
                if (_ReceivedFrame[1] == (byte)TftpOperation.Error)
                {
                    _Log?.ErrorEvent(LogScenarioEvent.FileDownloadFailed, "Client sent error {Error}", Encoding.ASCII.GetString(_ReceivedFrame, 4, Math.Max(bytesReceived - 4, 0)).Trim('\0'));
                    return true;
                }

                /*Acknowledgements of earlier blocks are ignored, the block is not sent again for them*/
                if (bytesReceived >= 4 && _ReceivedFrame[1] == (byte)TftpOperation.Acknowledgement &&
                    _ReceivedFrame[2] == (byte)(blockCount >> 8) && _ReceivedFrame[3] == (byte)(blockCount % BlockCountModulus))
                    return false;
                blockError++;
            }

            return true;
        }
    }
}
