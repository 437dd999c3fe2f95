/*
 * Starts the TFTP and HTTP servers on loopback through their utility classes, then talks to them
 * with raw UDP frames, HttpClient and bare TCP sockets. xUnit builds a new instance of the class
 * for each test, so every test gets its own temporary root and UDP client, both released in
 * Dispose. The TFTP tests write and read files over several blocks, with and without negotiated
 * options, and check the error replies. The HTTP test covers GET, HEAD, a missing file, an encoded
 * path escape and unusual raw requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ixvalia.Pni.HttpServer;
using Ixvalia.Pni.TftpServer;
using Xunit;

namespace Ixvalia.Pni.Tests.TftpHttp
{
    // The servers run as the handlers start them (ConfigureInternalServer), on loopback; the client speaks RFC 1350 frames.
    public class TftpHttpServerTests : IDisposable
    {
        private readonly string _Root = Directory.CreateTempSubdirectory("pni-tftp").FullName;
        /// <summary>
        /// Bound to an ephemeral loopback port. The 5-second ReceiveTimeout makes Receive throw a
        /// SocketException instead of blocking forever when the server stays silent.
        /// </summary>
        private readonly UdpClient _Client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) { Client = { ReceiveTimeout = 5000 } };

        public void Dispose()
        {
            _Client.Dispose();
            Directory.Delete(_Root, true);
        }

        /// <summary>
        /// Finds a free port by binding to port 0 and reading the one assigned. The socket is
        /// closed on return so the server can bind that port.
        /// </summary>
        private static int FreePort(bool tcp)
        {
            using var socket = tcp ? new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                : new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)socket.LocalEndPoint).Port;
        }

        /// <summary>
        /// Builds a request or option frame: a zero byte, the operation code, then each field as
        /// ASCII followed by a NUL. For example: 0, op, "up.bin" 0, "octet" 0.
        /// </summary>
        private static byte[] Frame(TftpOperation operation, params string[] fields) =>
            new byte[] { 0, (byte)operation }.Concat(Encoding.ASCII.GetBytes(string.Concat(fields.Select(field => field + "\0")))).ToArray();

        /// <summary>
        /// Writes only the low byte of the number, so it serves here for block numbers and error
        /// codes below 256.
        /// </summary>
        private static byte[] Block(TftpOperation operation, int block, IEnumerable<byte> data = null) =>
            new byte[] { 0, (byte)operation, 0, (byte)block }.Concat(data ?? new byte[0]).ToArray();

        /// <summary>
        /// Sends to target and waits for one datagram. transfer is overwritten with the sender's
        /// endpoint, so the following frames go to whichever endpoint answered, as RFC 1350
        /// continues a transfer.
        /// </summary>
        private byte[] Exchange(byte[] frame, IPEndPoint target, ref IPEndPoint transfer)
        {
            _Client.Send(frame, frame.Length, target);
            return _Client.Receive(ref transfer);
        }

        private (ListenServer, IPEndPoint) StartTftp()
        {
            // The server serves files from _Root, the directory of this test instance.
            var server = new ListenServer(null);
            var port = FreePort(false);
            Assert.True(TftpServerUtility.ConfigureInternalServer(server, "127.0.0.1", _Root, port));
            return (server, new IPEndPoint(IPAddress.Loopback, port));
        }

        [Fact]
        public void TftpWriteRequestStoresTheFileAndRefusesOverwriting()
        {
            var (server, endpoint) = StartTftp();
            // 600 bytes go out as a full 512-byte block 1 and an 88-byte block 2; the short block
            // ends the transfer.
            var content = Enumerable.Range(0, 600).Select(i => (byte)i).ToArray();
            var path = Path.Combine(_Root, "up.bin");
            try
            {
                var transfer = new IPEndPoint(IPAddress.Any, 0);
                // A write request is acknowledged with block 0 before any data is sent.
                Assert.Equal(Block(TftpOperation.Acknowledgement, 0), Exchange(Frame(TftpOperation.Write, "up.bin", "octet"), endpoint, ref transfer));
                Assert.Equal(Block(TftpOperation.Acknowledgement, 1), Exchange(Block(TftpOperation.Data, 1, content.Take(512)), transfer, ref transfer));
                Assert.Equal(Block(TftpOperation.Acknowledgement, 2), Exchange(Block(TftpOperation.Data, 2, content.Skip(512)), transfer, ref transfer));
                // After the last ACK the file may still be in progress or locked. The check
                // therefore polls for up to 5 seconds and treats an IOException as not ready.
                Assert.True(SpinWait.SpinUntil(() =>
                {
                    try { return File.ReadAllBytes(path).SequenceEqual(content); }
                    catch (IOException) { return false; }
                }, 5000));

                var error = Exchange(Frame(TftpOperation.Write, "up.bin", "octet"), endpoint, ref transfer);
                // Only the four header bytes are compared; the error text follows them.
                Assert.Equal(Block(TftpOperation.Error, (int)TftpErrorCode.FileAlreadyExists), error[..4]);
            }
            finally
            {
                TftpServerUtility.CloseInternalServer(server);
            }
        }

        [Fact]
        public void TftpReadRequestSendsTheFileWithOptionsAndProgressThenNotFound()
        {
            // 250 bytes with blksize 100 give data blocks of 100, 100 and 50 bytes.
            var content = Enumerable.Range(0, 250).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(Path.Combine(_Root, "fw.bin"), content);
            var (server, endpoint) = StartTftp();
            var progress = new List<int>();
            // The handler may run on server threads, so the list is locked. Only progress for this
            // client's address is kept.
            server._ProgressStatus += (client, percent) => { lock (progress) if (client == "127.0.0.1") progress.Add(percent); };

            var transfer = new IPEndPoint(IPAddress.Any, 0);
            // The option acknowledgement echoes blksize 100 and replaces the requested tsize 0
            // with the real size 250. The leading slash in the name is accepted.
            Assert.Equal(Frame(TftpOperation.OptionAcknowledgement, "blksize", "100", "tsize", "250"),
                Exchange(Frame(TftpOperation.Read, "/fw.bin", "octet", "blksize", "100", "tsize", "0"), endpoint, ref transfer));
            var received = new List<byte>();
            byte[] frame;
            var block = 0;
            // ACK 0 answers the option acknowledgement, and each ACK then yields the next block. A
            // full frame is 104 bytes (4 header + 100 data), so the 54-byte third frame ends the
            // loop.
            do
            {
                frame = Exchange(Block(TftpOperation.Acknowledgement, block), transfer, ref transfer);
                Assert.Equal(Block(TftpOperation.Data, ++block), frame[..4]);
                received.AddRange(frame[4..]);
            } while (frame.Length == 104);
            // The last block is acknowledged without waiting, as no reply follows it.
            _Client.Send(Block(TftpOperation.Acknowledgement, block), 4, transfer);
            Assert.Equal(content, received);
            Assert.True(SpinWait.SpinUntil(() => { lock (progress) return progress.Contains(100); }, 5000));

            var error = Exchange(Frame(TftpOperation.Read, "missing.bin", "octet"), endpoint, ref transfer);
            Assert.Equal(Block(TftpOperation.Error, (int)TftpErrorCode.FileNotFound), error[..4]);

            // After closing, ServerStatus must be false and the listen port free to bind again.
            TftpServerUtility.CloseInternalServer(server);
            Assert.False(server.ServerStatus);
            Assert.True(TftpServerUtility.CheckPortAvailability(endpoint.Port));
        }

        [Fact]
        public async Task HttpServerAnswersGetAndHeadOfServedFileThenNotFound()
        {
            var content = Encoding.ASCII.GetBytes("firmware image");
            File.WriteAllBytes(Path.Combine(_Root, "fw.tar.bz2"), content);
            var server = new RunServer(null);
            var port = FreePort(true);
            Assert.True(HttpServerUtility.ConfigureInternalServer(server, "127.0.0.1", _Root, port));
            using var client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}"), Timeout = TimeSpan.FromSeconds(5) };
            // Connection: close makes each HttpClient request use its own connection.
            client.DefaultRequestHeaders.ConnectionClose = true;
            try
            {
                Assert.Equal(content, await client.GetByteArrayAsync("/fw.tar.bz2"));
                var head = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, "/fw.tar.bz2"));
                Assert.Equal(HttpStatusCode.OK, head.StatusCode);
                Assert.Equal(content.Length, head.Content.Headers.ContentLength);
                Assert.NotNull(head.Content.Headers.LastModified);
                Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/missing.bin")).StatusCode);
                // The encoded ../ segments would lead outside the root; the server answers 400
                // rather than 404.
                Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/..%2F..%2F..%2F..%2F..%2F..%2F..%2Fetc%2Fpasswd")).StatusCode);
                using var raw = new TcpClient("127.0.0.1", port);
                // A repeated Accept header is still answered with 200; only the status line is
                // read.
                raw.GetStream().Write(Encoding.ASCII.GetBytes("GET /fw.tar.bz2 HTTP/1.1\r\nAccept: */*\r\nAccept: */*\r\n\r\n"));
                Assert.StartsWith("HTTP/1.1 200", new StreamReader(raw.GetStream()).ReadLine());
                // A path without a slash; a request without headers; a client that sends nothing before a request of
                // exactly 1024 bytes.
                using var noSlash = new TcpClient("127.0.0.1", port);
                // Without the leading slash the file is not found.
                noSlash.GetStream().Write(Encoding.ASCII.GetBytes("GET fw.tar.bz2 HTTP/1.1\r\nAccept: */*\r\n\r\n"));
                Assert.Contains(" 404", new StreamReader(noSlash.GetStream()).ReadLine());
                using var noHeaders = new TcpClient("127.0.0.1", port);
                // A request line with no header lines gets 400, and the reply carries HTTP/1.0.
                noHeaders.GetStream().Write(Encoding.ASCII.GetBytes("GET /fw.tar.bz2 HTTP/1.0\r\n\r\n"));
                Assert.StartsWith("HTTP/1.0 400", new StreamReader(noHeaders.GetStream()).ReadLine());
                // This connection stays open and sends nothing while the next client sends its
                // request.
                using var silent = new TcpClient("127.0.0.1", port);
                using var exact = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 15000 };
                var request = "GET /fw.tar.bz2 HTTP/1.1\r\nX-Pad: ";
                // The prefix is 33 characters, so 1024 - 33 - 4 = 987 padding bytes plus the
                // closing blank line make exactly 1024 bytes. The 15-second ReceiveTimeout bounds
                // the wait for the status line.
                exact.GetStream().Write(Encoding.ASCII.GetBytes(request + new string('a', 1024 - request.Length - 4) + "\r\n\r\n"));
                Assert.StartsWith("HTTP/1.1 200", new StreamReader(exact.GetStream()).ReadLine());
            }
            finally
            {
                // Runs in finally so the listener stops even when an assertion fails.
                HttpServerUtility.CloseInternalServer(server);
            }
        }
    }
}
