// Stand-in for the desktop client that drives the server (not in this repository): a SignalR console client.
// It connects to https://localhost:<port>/network (accepting the server's self-signed certificate), sends one
// RequestTransferObject {Identifier, Key, Token, Meta, Data{Value}} and prints every ReceiveMessage push, one
// JSON line each, until no push has come for 5 seconds.
// Usage: PniClient <key> [json-data (default {})] [token] [port (default 54321)]
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;

if (args.Length == 0)
{
    Console.Error.WriteLine("usage: PniClient <key> [json-data] [token] [port]");
    return 2;
}
var port = args.Length > 3 ? args[3] : "54321";
var connection = new HubConnectionBuilder().WithUrl($"https://localhost:{port}/network", o =>
{
    o.HttpMessageHandlerFactory = h =>
    {
        if (h is HttpClientHandler c) c.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
        return h;
    };
    // WebSockets does not use the handler above, so it gets its own callback.
    o.WebSocketConfiguration = ws => ws.RemoteCertificateValidationCallback = (_, _, _, _) => true;
}).Build();
long last = Environment.TickCount64;
connection.On<JsonElement>("ReceiveMessage", m =>
{
    Interlocked.Exchange(ref last, Environment.TickCount64);
    Console.WriteLine(m.GetRawText());
});
await connection.StartAsync();
try
{
    await connection.InvokeAsync("ExecuteRequest", new
    {
        Identifier = Guid.NewGuid().ToString(),
        Key = args[0],
        Token = args.Length > 2 ? args[2] : null,
        Meta = Array.Empty<string>(),
        Data = new { Value = args.Length > 1 ? args[1] : "{}" }
    });
}
catch (Exception e)
{
    Console.Error.WriteLine("connection lost: " + e.Message);
    return 1;
}
Interlocked.Exchange(ref last, Environment.TickCount64);
while (Environment.TickCount64 - Interlocked.Read(ref last) < 5000) await Task.Delay(200);
await connection.DisposeAsync();
return 0;
