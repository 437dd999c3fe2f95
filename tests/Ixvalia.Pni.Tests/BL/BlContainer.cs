/*
 * Helpers for tests that send a job by key through a ProgramHost and read the client's replies,
 * plus a client context that records every push it gets in order, so a test can read back what a
 * client would have received.
 */
using System.Collections.Generic;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;
using Newtonsoft.Json.Linq;

namespace Ixvalia.Pni.Tests.BL
{
    public static class BlContainer
    {
        /// <summary>Sends the job's key through the program (ProgramHost) and returns what the client got.</summary>
        public static List<(JToken Data, bool HasStatus)> Answers(this ProgramHost host, string key, object data = null,
            string userName = "admin") => host.Send(key, data, userName).Quiet(300);

        /// <summary>
        /// Takes the code of the first message and fails with an exception instead of returning
        /// null, so use it only on a reply that carries Messages.
        /// </summary>
        public static string Code(this JToken status) => (string)status["Messages"][0]["Code"];
    }

    public class RecordingClientContext : IClientContext
    {
        public List<(string Data, bool HasStatus)> Sent { get; } = new List<(string, bool)>();
        public string OperationsIdentifier => "test";
        public IList<string> Meta { get; } = new List<string>();
        public PniUser UserData { get; set; }
        public void Initialize(string connectionIdentifier, RequestTransferObject request, PniUser userData = null) => UserData = userData;
        /// <summary>
        /// Each push adds one entry in arrival order; the progress value is dropped.
        /// </summary>
        public void NotifyData(string data, int progress = 100, bool hasStatus = false) => Sent.Add((data, hasStatus));
        public void Dispose() { }
    }
}
