/*
 * Reports which prerequisites are installed, in two steps. It checks Visual C++ first and sends a
 * partial result, then checks PCap, marks the action completed and sends the full result.
 */
using MediatR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces.Models;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class CheckPreRequisitesRequestHandler : RequestHandler<CheckPreRequisitesRequest>
    {
        private readonly IApplicationPreRequisitesService _appPreRequisitesService;

        public CheckPreRequisitesRequestHandler(IApplicationPreRequisitesService appPreRequisitesService)
        {
            _appPreRequisitesService = appPreRequisitesService;
        }

        /// <summary>
        /// </summary>
        /// <param name="request"> the client request</param>
        protected override void Handle(CheckPreRequisitesRequest request)
        {
            var createActionData = new PreRequisitesActionData();
            createActionData.IsVisualCppInstalled = _appPreRequisitesService.CheckVcppInstalled();
            // Sending here lets the client see the Visual C++ result before the PCap check runs;
            // at this point ActionCompleted has not been set by this handler.
            request.ClientContext.NotifyData(createActionData.ToTransferObjectData(), 100, false);
            createActionData.IsPCapInstalled = _appPreRequisitesService.CheckPCapIsInstallation(true);
            // Set only before the second send, so the final message differs from the partial one.
            createActionData.ActionCompleted = true;
            request.ClientContext.NotifyData(createActionData.ToTransferObjectData(), 100, false);
        }
    }
}
