/*
 * Starts the web host in two ways and checks request routing end to end. One test builds the host
 * from Startup without serving requests. It checks that the router holds as many routes as listed
 * keys and that each key's request type has a registered MediatR handler returning Unit. The other
 * test runs Program.Main on a free port, connects a SignalR client to the /network hub and sends
 * requests through ExecuteRequest. Answers arrive as ReceiveMessage pushes, which a blocking
 * collection hands to the test thread.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.RequestProcessor;
using Ixvalia.Pni.WebServer;
using MediatR;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Ixvalia.Pni.Tests.Start
{
    public class StartTests
    {
        // The routed keys of shared/JOBS.md (pnikey-login is answered by the gatekeeper itself).
        private const string Keys = "pnikey-get-system-language pnikey-check-prereq pnikey-install-prereq req-nodescan req-get-scan_interfaces " +
            "pnikey-get-user-language pnikey-change-user-language pnikey-change-password pnikey-check-app-security " +
            "pnikey-configure-device-list-column pnikey-save-favourite-menus pnikey-update-user-data pnikey-get-app-settings " +
            "pnikey-save-app-settings pnikey-save-non-default-settings pnikey-station-name-encode pnikey-validate-ip-range-import-file " +
            "pnikey-open-online-help pnikey-open-license-agreement req-stop-nodescan req-get-all-available-ip-addresses req-ping " +
            "req-check-connection req-set-ip-address req-set-profinet-name req-set-dhcp-client req-reset-to-factory req-flash-led " +
            "req-read-im-data req-restart-device req-file-upload req-file-download req-firmware-upload req-parse-firmware-file " +
            "req-export-view req-cancel-background-operations req-close-internal-server req-open-system-defined-browser req-bulk-configuration";

        [Fact]
        public void HostRoutesEveryJobKeyToARequestAndItsHandler()
        {
            using var host = new WebHostBuilder().UseStartup<Startup>().Build();
            var router = (RequestActionRouter)host.Services.GetRequiredService<IRequestActionRouter>();
            var registered = host.Services.GetRequiredService<IServiceProviderIsService>();
            var keys = Keys.Split(' ');
            // The count check catches routes that were never listed in Keys, and the loop checks
            // each listed key individually.
            Assert.Equal(keys.Length, router.ActionRoutes.Count);
            foreach (var key in keys)
            {
                // The handler is looked up by its closed generic type, IRequestHandler<TRequest,
                // Unit>, where TRequest is the runtime type of the request object the key maps to.
                var handler = typeof(IRequestHandler<,>).MakeGenericType(router.GetActionRequest(key).GetType(), typeof(Unit));
                Assert.True(registered.IsService(handler), key);
            }
        }

        [Fact]
        public async Task ProgramStartsAndAnswersLoginAndGeneralKeysOverTheHub()
        {
            // Binding to port 0 lets the OS pick a free port, which is read and then released so
            // the server can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The thread is a background thread, so the running server does not keep the test
            // process alive.
            new Thread(() => Program.Main(new[] { port.ToString() })) { IsBackground = true }.Start();

            var pushes = new BlockingCollection<JsonElement>();
            await using var connection = new HubConnectionBuilder().WithUrl($"https://localhost:{port}/network", o =>
            {
                o.HttpMessageHandlerFactory = h =>
                {
                    ((HttpClientHandler)h).ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
                    return h;
                };
                o.WebSocketConfiguration = ws => ws.RemoteCertificateValidationCallback = (_, _, _, _) => true;
            }).Build();
            // The handler is registered before StartAsync so that no push is missed.
            connection.On<JsonElement>("ReceiveMessage", m => pushes.Add(m));
            for (var i = 0; ; i++)
            {
                // Retries while the server is still starting. Attempts 0 to 99 each wait 300 ms
                // after failing, about 30 s in all. The 101st failure is no longer caught by the
                // filter and propagates.
                try { await connection.StartAsync(); break; }
                catch (HttpRequestException) when (i < 100) { await Task.Delay(300); }
            }

            string Send(string key, string value)
            {
                // The invoke completes when the hub method does. The answer itself comes as a
                // separate push, which is awaited for up to 30 s.
                connection.InvokeAsync("ExecuteRequest", new { Key = key, Data = new { Value = value } }).Wait();
                Assert.True(pushes.TryTake(out var push, 30000), key);
                Assert.Equal(key, push.GetProperty("key").GetString());
                return push.GetProperty("data").GetProperty("value").GetString();
            }

            using var user = JsonDocument.Parse(Send("pnikey-login", "{\"UserName\":\"admin\",\"Password\":\"admin\"}"));
            Assert.Equal("admin", user.RootElement.GetProperty("UserName").GetString());
            // A JWT has three dot-separated parts: header, payload and signature.
            Assert.Equal(3, user.RootElement.GetProperty("Token").GetString().Split('.').Length);
            // This request is sent without a token, so it passes only as a general key.
            Assert.Contains("UserLanguage", Send("pnikey-get-system-language", "{}"));
        }
    }
}
