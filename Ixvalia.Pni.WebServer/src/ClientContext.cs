using Microsoft.AspNetCore.SignalR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;
using System.Collections.Generic;

namespace Ixvalia.Pni.WebServer
{
    public class ClientContext : IClientContext
    {
        #region Private-Data
        private string _connectionIdentifier;
        private IHubContext<ServerHub> _hub;
        private ResponseTransferObject _response;
        private static object _LockObject = new object();
        private bool _isDisposed;
        #endregion

        #region Constructors
        public ClientContext(IHubContext<ServerHub> hub)
        {
            _hub = hub;
        }
        #endregion

        #region Public-Functions
        /// <summary>
        /// Gets the operations identifier.
        /// </summary>
        /// <value>The operations identifier.</value>
        public string OperationsIdentifier { get; private set; }

        /// <summary>
        /// Gets the meta data of Client.
        /// </summary>
        /// <value>Client Meta of current context.</value>
        public IList<string> Meta => _response.Meta;

        /// <summary>
        /// Gets or sets the user data.
        /// </summary>
        /// <value>The user data.</value>
        public PniUser UserData { get; set; }

        /// <summary>
        /// Initializes the specified connection identifier.
        /// </summary>
        /// <param name="connectionIdentifier">The connection identifier.</param>
        /// <param name="request">The request.</param>
        /// <param name="userData">The user data.</param>
        public void Initialize(string connectionIdentifier, RequestTransferObject request, PniUser userData = null)
        {
            // Must run before NotifyData or Meta is used, since both read the response built here.
            _connectionIdentifier = connectionIdentifier;
            OperationsIdentifier = request.Identifier;
            _response = new ResponseTransferObject()
            {
                Key = request.Key,
                RequestIdentifier = request.Identifier,
                Meta = request.Meta,
                Data = new TransferData()
            };
            UserData = userData;
        }

        /// <summary>
        /// Notifies the data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="hasStatus"></param>
        public void NotifyData(string data, int progress = 100, bool hasStatus = false)
        {
            // The lock is static, so sends from every context in the process are serialized, not
            // only those of this instance.
            lock(_LockObject)
            {
                // Once disposed, the hub and response are null, so a late progress report is
                // dropped here instead of throwing.
                if (_isDisposed) return;

                // The same response object is mutated and resent, so each push carries the latest
                // value, progress and status for this request.
                _response.Data.Value = data;
                _response.Progress = progress;
                _response.HasStatus = hasStatus;
                // The send is not awaited; delivery failures surface on the returned task, not
                // here.
                _hub.Clients.Client(_connectionIdentifier)?.SendAsync(ServerHostConstants.ClientReceiveMethod, _response);
            }
        }

        public void Dispose()
        {
            lock(_LockObject)
            {
                _isDisposed = true;
                _hub = null;
                _response = null;
                _connectionIdentifier = string.Empty;
                UserData = null;
            }
        }
        #endregion
    }
}
