/*
 * Handles a CancelBackgroundOperationsRequest by asking the injected request handlers manager to
 * cancel background operations, and does no other work itself.
 */
using MediatR;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class CancelBackgroundOperationsRequestHandler
        : RequestHandler<CancelBackgroundOperationsRequest>, IPniRequestHandler
    {
        private IRequestHandlersManager _RequestHandlersManager;

        /// <summary>
        /// This handler reports itself as not a background handler, and its own Cancel method does
        /// nothing.
        /// </summary>
        public bool IsBackgroundHandler { get; private set; } = false;

        public CancelBackgroundOperationsRequestHandler(IRequestHandlersManager requestHandlersManager)
            : base()
        {
            _RequestHandlersManager = requestHandlersManager;
        }

        protected override void Handle(CancelBackgroundOperationsRequest request)
        {
            _RequestHandlersManager.CancelBackgroundOperations();
        }

        public void Cancel()
        {
        }
    }
}
