using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.WebServer;
using MediatR;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixvalia.Pni.Tests
{
    /// <summary>
    /// The program's own DI container (030 Startup: 026 ServicesContainer, the MediatR handlers and routes from
    /// the Meta files). A job is sent as RequestProcessor sends it once the integrity check and the gatekeeper
    /// have let it through: the request routed for the key, with a client context and the data, to IMediator.
    /// </summary>
    public sealed class ProgramHost : IDisposable
    {
        public IWebHost Host { get; } = new WebHostBuilder().UseStartup<Startup>().Build();

        /// <summary>
        /// One container for the jobs that scan the test network's interface: 014 keeps one packet manager per
        /// interface for the process, tied to the NetworkDiscovery that made it (in the program, the one singleton).
        /// </summary>
        public static ProgramHost Scanning { get; } = new ProgramHost();

        public T Get<T>() => Host.Services.GetRequiredService<T>();

        public Client Send(string key, object data = null, string userName = "admin")
        {
            var client = new Client { UserData = new PniUser { UserName = userName } };
            var request = Get<IRequestActionRouter>().GetActionRequest(key);
            request.ClientContext = client;
            request.Data = new TransferData { Value = data as string ?? JsonConvert.SerializeObject(data ?? new { }) };
            Get<IMediator>().Send((IRequest<Unit>)request).GetAwaiter().GetResult();
            return client;
        }

        public void Dispose() => Host.Dispose();

        /// <summary>Records what the job sends to the client.</summary>
        public class Client : IClientContext
        {
            private readonly BlockingCollection<(JToken Data, bool HasStatus)> _pushes = new BlockingCollection<(JToken, bool)>();

            public List<(JToken Data, bool HasStatus)> Received { get; } = new List<(JToken, bool)>();

            public string OperationsIdentifier { get; } = Guid.NewGuid().ToString();

            public IList<string> Meta { get; } = new List<string>();

            public PniUser UserData { get; set; }

            public void Initialize(string connectionIdentifier, RequestTransferObject request, PniUser userData = null) => UserData = userData;

            public void NotifyData(string data, int progress = 100, bool hasStatus = false) =>
                _pushes.Add((data == null ? JValue.CreateNull() : JToken.Parse(data), hasStatus));

            /// <summary>Waits until a push matches (all pushes up to it are kept in Received), or fails after the timeout.</summary>
            public JToken WaitFor(Func<JToken, bool> match, int seconds = 30)
            {
                var end = DateTime.UtcNow.AddSeconds(seconds);
                while (_pushes.TryTake(out var push, Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds)))
                {
                    Received.Add(push);
                    if (match(push.Data))
                        return push.Data;
                }
                throw new TimeoutException("no matching push; got: " + string.Join(" | ", Received.Select(r => r.Data.ToString(Formatting.None))));
            }

            /// <summary>Takes the pushes until the job has been quiet for the given time.</summary>
            public List<(JToken Data, bool HasStatus)> Quiet(int milliseconds = 2000)
            {
                while (_pushes.TryTake(out var push, milliseconds))
                    Received.Add(push);
                return Received;
            }

            public void Dispose() { }
        }
    }
}
