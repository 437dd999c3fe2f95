/*
 * Handles a factory-reset request: the request data becomes a DeviceScanData model, the selected
 * scan interface is looked up, and a DCP Reset command with the ResetToFactoryParameters
 * sub-command is started for that device. Nothing is sent back to the client from here.
 */
using MediatR;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Logger;
using System.Threading.Tasks;

namespace Ixvalia.Pni.NetworkDiscovery
{
	public class ResetToFactoryRequestHandler : RequestHandler<ResetToFactoryRequest>
	{
		private INetworkDiscovery _NetworkDiscovery;

		private IAppSettingManagement _AppSetting;

		private IScanInterface? _SelectedInterface;
		private ILoggerService _Logger;

		public ResetToFactoryRequestHandler(INetworkDiscovery networkDiscovery, IAppSettingManagement appSetting, ILoggerService logger)
		{
			_NetworkDiscovery = networkDiscovery;
			_AppSetting = appSetting;
			_Logger = logger;
		}

		protected override void Handle(ResetToFactoryRequest request)
		{
			_Logger.Info("Inside the reset to factory handler");
			var requestData = request.Data.ToModel<Core.Model.DeviceScanData>();
			_Logger.Debug("Request device data : {@dcpData}", new object[] { requestData });
			_SelectedInterface = CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(request, _AppSetting, _NetworkDiscovery, true);
			// Without a selected interface the request ends silently, with no reset and no status.
			if (_SelectedInterface == null)
			{
				return;
			}


            IDcpDevice dcpDevice = requestData.GetDcpDevice();
            // Not awaited, so failures of the reset are not observed here.
            _NetworkDiscovery.DoDcpOperationAsync(_SelectedInterface, DcpControlCommand.Reset, DcpControlSubCommand.ResetToFactoryParameters,
                                                        null, dcpDevice);
		}
    }
}
