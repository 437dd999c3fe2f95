/*
 * Installs the prerequisites the client reports as missing. The client sends back prerequisite
 * data, and each component whose status differs from InstalledStatus is installed. That
 * component's status is then replaced by the installer's result, and the updated data is sent back
 * marked completed.
 */
using MediatR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces.Models;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class InstallPreRequisitesRequestHandler : RequestHandler<InstallPreRequisitesRequest>
    {
        /// <summary>
        /// Status value treated as installed; any other value triggers an install of that
        /// component.
        /// </summary>
        private const int InstalledStatus = 1;

        private readonly IApplicationPreRequisitesService _applicationPreRequisitesService;

        public InstallPreRequisitesRequestHandler(IApplicationPreRequisitesService appPreReqService)
        {
            _applicationPreRequisitesService = appPreReqService;
        }

        /// <summary>
        /// </summary>
        /// <param name="request"> the client request</param>
        protected override void Handle(InstallPreRequisitesRequest request)
        {
            var preReqData = request.Data.ToModel<PreRequisitesActionData>();
            if (!preReqData.IsPCapInstalled.Equals(InstalledStatus))
            {
                // PCap is installed before Visual C++. A later request repeats only the installs
                // whose status still differs from InstalledStatus.
                preReqData.IsPCapInstalled = _applicationPreRequisitesService.InstallPCap();
            }
            if (!preReqData.IsVisualCppInstalled.Equals(InstalledStatus))
            {
                preReqData.IsVisualCppInstalled = _applicationPreRequisitesService.InstallVisualCpp();
            }
            preReqData.ActionCompleted = true;
            request.ClientContext.NotifyData(preReqData.ToTransferObjectData(), 100, false);
        }
    }
}
