using System.Collections.Generic;
using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     Client Context maintains the client side configured settings across sessions
    /// </summary>
    public interface IClientContext
    {
        /// <summary>
        ///     Identifier to Control Device Operations
        /// </summary>
        string OperationsIdentifier { get; }

        /// <summary>
        ///     Generic collection to Store meta data obtained while opening and interacting with files
        /// </summary>
        IList<string> Meta { get; }

        /// <summary>
        ///     Users configured for the client
        /// </summary>
        PniUser UserData { get; set; }

        /// <summary>
        ///     This method Initializes the client context and the Device Operations context
        /// </summary>
        void Initialize(string connectionIdentifier, RequestTransferObject request, PniUser userData = null);

        /// <summary>
        ///     Sends Notifications to subscribed clients
        /// </summary>
        void NotifyData(string data, int progress = 100, bool hasStatus = false);

        /// <summary>
        /// Ends the session for this client.
        /// </summary>
        void Dispose();
    }
}
