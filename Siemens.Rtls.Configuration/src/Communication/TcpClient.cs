/*
 * Runs one node's TCP link as an Akka actor. PreStart connects and starts a background reader.
 * OnReceive writes bytes and drives resends through Retry timers it schedules to itself. PostStop
 * disposes the socket.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Akka.Actor;

namespace Siemens.Rtls.Configuration.Communication
{
    /// <summary>
    /// TCP link of one node. It connects on start and tells the parent TCPConnected or TCPTimedOut.
    /// A byte[] is written as it is; a Message told after it is written again after each timeout
    /// until it has an answer, and TCPTimedOut follows its last attempt. Received data goes to the
    /// parent as a list of whole frames, and the end of the link as TCPState.Disconnected.
    /// </summary>
    public class TcpClient : UntypedActor
    {
        private const int ConnectTimeout = 5000;
        private readonly string ip;
        private readonly int port;
        private readonly IActorRef parent;
        private System.Net.Sockets.TcpClient client;
        /// <summary>
        /// Bytes of the latest byte[] write; the next Message told is paired with these for
        /// resending, so a Message must follow the byte[] it belongs to.
        /// </summary>
        private byte[] lastData;

        /// <summary>
        /// Timer message carrying one pending Message, the bytes to resend and the number of writes
        /// made so far.
        /// </summary>
        private class Retry
        {
            public Message Message;
            public byte[] Data;
            public int Attempt;
        }

        public TcpClient(string ip, int port, IActorRef parent)
        {
            this.ip = ip;
            this.port = port;
            this.parent = parent;
        }

        protected override void PreStart()
        {
            client = new System.Net.Sockets.TcpClient();
            try
            {
                // Blocks the actor for up to 5 s; a refused connection and a timeout both end in
                // TCPTimedOut with no reader started.
                if (!client.ConnectAsync(ip, port).Wait(ConnectTimeout))
                    throw new TimeoutException();
            }
            catch (Exception)
            {
                client.Dispose();
                parent.Tell(RTLSDeviceAction.TCPTimedOut);
                return;
            }
            var stream = client.GetStream();
            // Reading runs on a pool thread so the blocking Read does not hold up the actor; it
            // uses only the stream and the parent, never actor fields.
            Task.Run(() => Read(stream, parent));
            parent.Tell(RTLSDeviceAction.TCPConnected);
        }

        private static void Read(System.Net.Sockets.NetworkStream stream, IActorRef owner)
        {
            var buffer = new byte[1024];
            var incomplete = new byte[0];
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    List<byte[]> frames;
                    // Bytes of a partial frame stay in incomplete and are placed before the next
                    // chunk, so a frame split across reads still arrives whole.
                    Utils.DeserializeData(new List<byte[]> { incomplete, buffer[..count] }, out frames, out incomplete);
                    if (frames.Count > 0)
                        owner.Tell(frames);
                }
            }
            catch (Exception) { }
            // Reached on end of stream or any read error, including after Closing closes the
            // client.
            owner.Tell(TCPState.Disconnected);
        }

        protected override void OnReceive(object message)
        {
            if (message is byte[] data)
            {
                lastData = data;
                Write(data);
            }
            else if (message is Message sent)
            {
                // Attempt 1 counts the write just made.
                Schedule(new Retry { Message = sent, Data = lastData, Attempt = 1 });
            }
            else if (message is Retry retry && retry.Message.IncomingMessage == null)
            {
                // A Retry arriving after the answer is set fails the condition above and is
                // dropped. With MaxAttempts 3, the timers holding Attempt 1 and 2 resend and the
                // third reports TCPTimedOut, so 3 writes in all.
                if (retry.Attempt >= retry.Message.MaxAttempts)
                {
                    parent.Tell(RTLSDeviceAction.TCPTimedOut);
                    return;
                }
                Write(retry.Data);
                retry.Attempt++;
                Schedule(retry);
            }
            else if (message is TCPState state && state == TCPState.Closing)
            {
                client.Close();
            }
        }

        private void Write(byte[] data)
        {
            try
            {
                client.GetStream().Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                // A failed write is only logged; pending retries keep running and end in
                // TCPTimedOut if no answer comes.
                Console.WriteLine("[" + ip + "] TCP write failed: " + ex.Message);
            }
        }

        private void Schedule(Retry retry)
        {
            // Fires once after the Message's Timeout in milliseconds, addressed to this actor.
            Context.System.Scheduler.ScheduleTellOnce(retry.Message.Timeout, Self, retry, Self);
        }

        protected override void PostStop()
        {
            client?.Dispose();
        }
    }
}
