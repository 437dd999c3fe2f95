/*
 * Runs each client request on a thread-pool task. First comes a one-time application integrity
 * check, then the gate keeper's validity check, then a fresh request object of the routed type,
 * filled with the client context and data, is sent through MediatR. The integrity check is skipped
 * for requests the gate keeper counts as general, and it stops repeating once it has passed. An
 * integrity failure notifies the client and ends the process.
 */
using System.Threading.Tasks;
using MediatR;
using Ixvalia.Pni.BL.Services;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Utilities;
using IRequestProcessor = Ixvalia.Pni.Core.Interfaces.IRequestProcessor;

namespace Ixvalia.Pni.RequestProcessor
{
    public class RequestProcessor : IRequestProcessor
    {

        #region Constructors
        public RequestProcessor(IGateKeeper gateKeeper, ILoggerService logger, IRequestActionRouter requestActionRouter)
        {
            _GateKeeper = gateKeeper;
            _actionRouter = requestActionRouter;
            _Log = logger?.EventLogger.ForClass<RequestProcessor>().ForScenario(LogScenario.ServiceStartup);
            // Hands the logger to the static ServicesFacade, so it is shared by everything that
            // reads that property.
            ServicesFacade.LoggerService = logger;
        }
        #endregion

        #region IRequestProcessor Members
        public Task ExecuteRequest(IClientContext clientContext, RequestTransferObject request, IMediator mediator)
        {
            return Task.Run(() =>
            {
                // The field is replaced rather than a local being used, so the scoped logger is
                // also used by CheckApplicationIntegrity and by later calls.
                _Log = _Log?.ForSession(clientContext?.OperationsIdentifier);
                #region Code to Check Application Integrity

                if (!isAppIntegrityChecked && !PniGateKeeper.IsGeneralRequest(request.Key))
                {
                    CheckApplicationIntegrity(clientContext);
                }
                #endregion

                #region Code to Check Request Validity
                // Requests that fail the gate keeper's check are dropped here without any
                // notification.
                if (_GateKeeper.CheckRequestValidity(clientContext, request))
                {
                    _Log?.VerboseEvent(LogScenarioEvent.RequestExecutionStarting, "Security Check Success. Executing actionRequest for {Key}", new object[] { request?.Key });
                    // A request object of the routed type for each call, so requests never share a client.
                    var actionReqeust = (IRequestBase)System.Activator.CreateInstance(_actionRouter.GetActionRequest(request.Key).GetType());
                    actionReqeust.ClientContext = clientContext;
                    actionReqeust.Data = request.Data;
                    // The task returned by Send isn't awaited, so the returned task can finish
                    // before the handler does.
                    mediator.Send(actionReqeust);
                }
               #endregion
            });
        }
        #endregion

        #region Private methods for security and integrity checks
        private void CheckApplicationIntegrity(IClientContext clientContext)
        {
            bool isValid = ApplicationIntegrityChecker.IsValid();
            if (isValid)
            {
                // Set only on success. A failure never returns, because FailFast ends the process.
                isAppIntegrityChecked = true;
                _Log?.InfoEvent(LogScenarioEvent.ApplicationIntegrityVerificationSuccess);
            }
            else
            {
                _Log?.FatalEvent(LogScenarioEvent.ApplicationIntegrityVerificationFailed);
                var notificationData = new NotificationActionData
                {
                    Heading = "applicationIntregrityHeading",
                    ShortDescription = "applicationIntegrityShortDescription",
                    DetailedDescription = "applicationIntegrityLongDescription",
                    MessageType = MessageType.MessageError,
                };

                var transferObjectData = notificationData.ToTransferObjectData();
                // The notification is issued before FailFast, which ends the process at once
                // without running finally blocks or finalizers.
                clientContext.NotifyData(transferObjectData, 100);
                System.Environment.FailFast("Ixvalia Pni Services are closed as application integrity is violated");
            }
        }
        #endregion

        #region Members
        private readonly IGateKeeper _GateKeeper;
        private readonly IRequestActionRouter _actionRouter;
        private EventLogger _Log;
        private bool isAppIntegrityChecked;
        #endregion
    }
}
