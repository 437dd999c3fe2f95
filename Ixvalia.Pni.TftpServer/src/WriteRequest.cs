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
    // The WriteRequest class receives a file from a client using the trivial file transfer protocol (RFC 1350)
    // using UDP to receive data from the client and to send acknowledgements.
    // Packets may be lost and have to be retransmitted.
    // If a data block with an unexpected block number arrives, the acknowledgement for the last valid block is sent again.
    // This is done until the whole file was written with correct acknowledgements and blocks.
    // A data blob received with a length less than the frame size indicates the end of the file.
    // At the end the transfer is finished and the execution is ended.

    /// <summary>
    ///     This class is used to receive a file from the client
    /// </summary>
    internal class WriteRequest : RequestBase
    {
        /// <summary>
        ///     Logger used by this request.
        /// </summary>
        private readonly EventLogger _Log;

        /// <summary>
        ///     The client's <see cref="EndPoint" /> is passed by the listen thread
        /// </summary>
        private EndPoint _ClientIp;

        /// <summary>
        ///     Initialize.
        /// </summary>
        public WriteRequest(IPAddress serverIp, EndPoint clientIp, string fileName,
            IDictionary<string, int> optionalParameters, EventLogger logger)
            : base(serverIp, fileName, optionalParameters, logger)
        {
            _ClientIp = clientIp;
            _Log = logger?.ForClass<WriteRequest>().ForScenario(LogScenario.FileDownload);
        }

        /// <summary>
        ///     Request client method.
        /// </summary>
        public override void RequestExecution()
        {
            // serverTimeOut counts consecutive polls with no frame, and blockError counts
            // consecutive bad frames; Timeout caps both. blockCount is the last block written, so
            // the first DATA frame must carry block 1.
            var serverTimeOut = 0;
            var blockError = 0;
            var blockCount = 0;
            // Starting at FrameSize keeps the loop alive through empty polls until the first frame
            // sets the real length.
            var bytesReceived = FrameSize;

            /* We need to check if file exists before making any transfer for prevention of overwriting*/
            if (!File.Exists(FileRequested))
            {
                /*Create empty file*/
                var result = CreateNewFile();
                // True means failure, and CreateNewFile has already sent the client an error
                // frame.
                if (result)
                {
                    EndExecution(blockCount, false, false);
                    return;
                }

                /*Send initial ack frame*/
                _Log?.VerboseEvent(LogScenarioEvent.FileDownload, "Sending acknowledgement to confirm transfer request.");
                // The request is answered with an option acknowledgement if the client sent
                // options, otherwise with an ACK of block 0. Either way the next frame expected is
                // DATA block 1.
                result = HandleOptionalParameters();
                if (result)
                {
                    EndExecution(blockCount, result, false);
                    return;
                }

                // A frame shorter than FrameSize ends the loop. FrameSize includes the 4-byte
                // header, so with 516 a 1024-byte file arrives as 516, 516 and a final 4-byte
                // frame.
                var receivedFrame = new byte[FrameSize];
                _Log?.VerboseEvent(LogScenarioEvent.FileDownload, "Acknowledgement sent.");

                /*Start loop and keep listening, sending acknowledgements and writing into file until data of less than the frame size is received*/
                do
                {
                    // Each pass handles one poll and at most one frame. The loop also stops once
                    // either counter reaches Timeout, and true from SendReceiveFrame ends the
                    // transfer at once as a failure.
                    if (SendReceiveFrame(ref receivedFrame, ref serverTimeOut, ref blockCount, ref blockError,
                        ref bytesReceived))
                    {
                        EndExecution(blockCount, true, true);
                        return;
                    }
                } while (bytesReceived == FrameSize && (serverTimeOut < Timeout && blockError < Timeout));

                VerifyAndEndExecution(serverTimeOut, blockError, blockCount);
                return;
            }

            // An existing file is never overwritten; the client gets FileAlreadyExists and nothing
            // is opened.
            SendErrorFrame(TftpErrorCode.FileAlreadyExists, _ClientIp, null);
            _Log?.ErrorEvent(LogScenarioEvent.FileDownload, "Write request for already existing file");
            EndExecution(blockCount, false, false);
        }

        /// <summary>
        ///     Receive the transferred data, write it into the new file created and send acknowledgement.
        /// </summary>
        /// <param name="receivedFrame"></param>
        /// <param name="serverTimeOut"></param>
        /// <param name="blockCount"></param>
        /// <param name="blockError"></param>
        /// <param name="bytesReceived"></param>
        private bool SendReceiveFrame(ref byte[] receivedFrame, ref int serverTimeOut, ref int blockCount,
            ref int blockError, ref int bytesReceived)
        {
            /*Wait and check for frame from client*/
            if (TftpSocket.Poll(PollValue, SelectMode.SelectRead))
            {
                // Any arriving frame, even an invalid one, resets the idle count.
                serverTimeOut = 0;

                /*Read frame*/
                var receiveFailed = ReceiveFrame(ref receivedFrame, ref _ClientIp, ref bytesReceived);
                // blockCount is incremented before verification so it equals the block number
                // expected; a mismatch decrements it again.
                blockCount++;
                if (receiveFailed)
                {
                    return true;
                }

                /*Verify received frame*/
                return VerifyReceivedFrameAndSendAck(receivedFrame, bytesReceived, ref blockCount, ref blockError);
            }

            _Log?.VerboseEvent(LogScenarioEvent.FileDownload, "Polling and Waiting for any client...");
            // Only consecutive idle polls count. Each one waits PollValue microseconds, because
            // Socket.Poll takes its timeout in microseconds.
            serverTimeOut++;

            return false;
        }

        /// <summary>
        /// Verify whether a timeout has occured while write request
        /// </summary>
        /// <param name="serverTimeOut"></param>
        /// <param name="blockError"></param>
        /// <param name="blockCount"></param>
        private void VerifyAndEndExecution(int serverTimeOut, int blockError, int blockCount)
        {
            if (CheckForTransferErrors(serverTimeOut, blockError, _ClientIp))
                EndExecution(blockCount, true, true);
            else
            {
                _Log?.VerboseEvent(LogScenarioEvent.FileDownload, "The file transfer was successful!");
                EndExecution(blockCount, true, false);
            }
        }

        /// <summary>
        /// Handle optional parameters if found while the acknolwedgement
        /// </summary>
        /// <returns>
        /// true, if issue is found while sending acknowledement
        /// false, if there isn't any issue sending acknowledgment.
        /// </returns>
        private bool HandleOptionalParameters()
        {
            SetOptionalParams(false);
            if (OptionalParameters != null && OptionalParameters.Count > 0)
            {
                var result = SendOptionalAcknowledgement(_ClientIp);
                if (result)
                {
                    return true;
                }
            }
            else
            {
                var result = CreateAndSendAckFrame();
                if (result)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates new file standalone
        /// </summary>
        /// <returns> true, if issue is found while creating new file
        ///          false, if there is no issue creating new file </returns>
        private bool CreateNewFile()
        {
            /*Create new empty file and provided permission to write*/
            try
            {
                // CreateNew throws IOException if the file exists, so a file created after the
                // File.Exists check is still not overwritten. FileShare.None keeps other opens out
                // during the transfer.
                FileStream = File.Open(FileRequested, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            }
            catch (IOException exceptionIo)
            {
                // DirectoryNotFoundException and PathTooLongException derive from IOException, so
                // they land here too.
                _Log?.ErrorEvent(LogScenarioEvent.FileDownload, "Error while creating file with exception: {Exception}", exceptionIo);
                /*Return an error message*/
                SendErrorFrame(TftpErrorCode.NotDefined, _ClientIp, "Create file failed.");
                return true;
            }
            catch (UnauthorizedAccessException exceptionUnauthorized)
            {
                SendErrorFrame(TftpErrorCode.NotAccessible, _ClientIp, null);
                _Log?.ErrorEvent(LogScenarioEvent.FileDownload, "No access for creating file with exception: {Exception}", exceptionUnauthorized);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates new ackframe and sends to client
        /// </summary>
        /// <param name="blockCount">Current block count while the transfer is on-going</param>
        /// <returns>true, if issue was found while sending reply to client
        ///          false, if there is no issue while sending reply to client</returns>
        private bool CreateAndSendAckFrame(int blockCount = 0)
        {
            /*Create acknowledgement frame*/
            var acknowledgementFrame =
                new List<byte> { 0, (byte)TftpOperation.Acknowledgement, (byte)(blockCount >> 8), (byte)(blockCount % BlockCountModulus) };
            
            /*Send the acknowledgement*/
            return SendFrame(acknowledgementFrame.ToArray(), _ClientIp);
        }

        /// <summary>
        /// Verify received frame and sent acknowledgement endpoint of transfer.
        /// </summary>
        /// <param name="receivedFrame"></param>
        /// <param name="bytesReceived"></param>
        /// <param name="blockCount"></param>
        /// <param name="blockError"></param>
        /// <returns>true if issue was found while sending reply to client
        /// false if there is no issue</returns>
        private bool VerifyReceivedFrameAndSendAck(byte[] receivedFrame, int bytesReceived, ref int blockCount,
            ref int blockError)
        {
            /*Check if client started the transfer correctly*/
            if (receivedFrame[0] != 0 || receivedFrame[1] != (byte)TftpOperation.Data ||
                receivedFrame[2] != (byte)(blockCount >> 8) || receivedFrame[3] != (byte)(blockCount % BlockCountModulus))
            {
                // Reached on a wrong opcode or an unexpected block number, such as a resent
                // earlier block. The count is rolled back and the last good block is acknowledged
                // again, so the client resends the next one.
                blockError++;
                blockCount--;
                _Log?.ErrorEvent(LogScenarioEvent.FileDownload, "A block error was encountered.");
                // An ERROR packet from the client aborts the transfer. Its text starts at offset
                // 4, after the opcode and error code, and zero padding is trimmed.
                if (receivedFrame[1] == (byte)TftpOperation.Error)
                {
                    /*Get the error code and close the application*/
                    _Log?.ErrorEvent(LogScenarioEvent.FileDownload, "There was an error in frame {Error} " + Encoding.ASCII.GetString(receivedFrame, 4, receivedFrame.Length - 5).Trim('\0'));
                    return true;
                }
                /*Send ack frame for that block*/
                return CreateAndSendAckFrame(blockCount);
            }

            // Only consecutive bad frames count toward the Timeout limit. The acknowledgement
            // follows a successful write, so every acknowledged block has been written to the
            // stream.
            blockError = 0;

            /*Write into created file*/
            var result = WriteIntoFile(receivedFrame, bytesReceived);
            if (result)
            {
                return true;
            }

            /*Send ack frame for the frame received*/
            return CreateAndSendAckFrame(blockCount);
        }

        /// <summary>
        /// Write received frame into new created file
        /// </summary>
        /// <param name="receivedFrame"></param>
        /// <param name="bytesReceived"></param>
        /// <returns>true if we encounter issue while file write operation
        /// false, if file write operation was a success</returns>
        private bool WriteIntoFile(byte[] receivedFrame, int bytesReceived)
        {
            /*Write into created file*/
            try
            {
                // The 4-byte header is skipped, so a final 4-byte frame writes nothing.
                FileStream.Write(receivedFrame, 4, bytesReceived - 4);
            }
            catch (IOException exceptionIo)
            {
                _Log?.ErrorEvent(LogScenarioEvent.FileDownload, "Error while writing data to file with exception: {Exception}", exceptionIo);
                SendErrorFrame(TftpErrorCode.NotDefined, _ClientIp, "File write error.");
                return true;
            }

            return false;
        }
    }
}
