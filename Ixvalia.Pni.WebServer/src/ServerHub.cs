/*
 * Exposes one SignalR hub method that clients call to run a request. ExecuteRequest resolves a
 * client context and gives the request an identifier if it lacks one. It binds the context to the
 * caller's connection and hands both to the request processor along with the mediator. Results go
 * back to that same connection when the context's NotifyData sends to
 * ServerHostConstants.ClientReceiveMethod. Failures are logged and swallowed, so the calling
 * client receives no error from this method.
 */
using MediatR;
using Microsoft.AspNetCore.SignalR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Logger;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Ixvalia.Pni.WebServer
{
    public class ServerHub : Hub
    {
        #region Private-Data
        private readonly IRequestProcessor _clientRequestProcessor;
        private readonly IServiceProvider _serviceProvider;
        private IMediator _mediator;
        private EventLogger _Log;
        #endregion

        #region Constructors
        public ServerHub(IRequestProcessor clientRequestProcessor, IServiceProvider serviceProvider, IMediator mediator, ILoggerService logger = null)
        {
            _clientRequestProcessor = clientRequestProcessor;
            _serviceProvider = serviceProvider;
            _mediator = mediator;

            _Log = logger?.EventLogger?.ForClass<ServerHub>()?.ForScenario(LogScenario.Server);
        }
        #endregion

        #region Public-Functions

        /// <summary>
        /// Executes the request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>Task.</returns>
        public async Task ExecuteRequest(RequestTransferObject request)
        {
            try
            {
                // IClientContext is registered as scoped, so this instance belongs to the
                // provider's scope and is not shared with other connections.
                var context = _serviceProvider.GetService(typeof(IClientContext)) as IClientContext;
                if (context == default(IClientContext))
                {
                    return;
                }

                // An empty identifier or "0" is replaced with a new GUID string. The context
                // copies it into both OperationsIdentifier and the response's RequestIdentifier.
                if (string.IsNullOrEmpty(request.Identifier) || request.Identifier.Equals("0"))
                {
                    request.Identifier = Guid.NewGuid().ToString();
                }

                // This must precede processing, because Initialize builds the response, with Key,
                // Identifier and Meta, that NotifyData later sends.
                context.Initialize(Context.ConnectionId, request);
                _Log?.VerboseEvent(LogScenarioEvent.Server, "Executing Server Request {ClientId}, {Key}", Context.ConnectionId, request.Key);
                await _clientRequestProcessor.ExecuteRequest(context, request, _mediator); ;
            }
            catch (Exception ex)
            {
                // A null request throws at the identifier check and lands here, which is why Key
                // is read with ?.
                _Log?.ErrorEvent(LogScenarioEvent.Server, "Error in Executing Server Request {ClientId}, {Key} with exception: {Exception}", Context.ConnectionId, request?.Key, ex);
            }
        }
        #endregion
    }
}
