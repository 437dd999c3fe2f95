/*
 * Starts or stops the blinking LED on one device in response to a client request. The request data
 * becomes scan data, and a scan interface is resolved from the request, the app settings and the
 * discovery service. A DCP blink-LED control command is then sent through that interface, with an
 * activate or deactivate sub-command chosen by the scan data's IsFlashing flag. Finally a status
 * message naming the chosen command goes back to the client.
 */
using System.Net.NetworkInformation;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using MediatR;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Discovery;
using Ixvalia.Pni.IO.Common;
using Ixvalia.Pni.IO.FileTransferManagement;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class FlashLedRequestHandler : RequestHandler<FlashLedRequest>
    {
        private readonly INetworkDiscovery _NetworkDiscovery;
        private readonly IAppSettingManagement _AppSetting;
        /// <summary>
        /// This field and the next are overwritten on every Handle call, so one handler instance
        /// carries per-request state between the steps of a single call.
        /// </summary>
        private IScanInterface _SelectedInterface;
        private DeviceScanData _ScanData;
        private ILoggerService _Logger;


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="networkDiscovery"></param>
        public FlashLedRequestHandler(INetworkDiscovery networkDiscovery,IAppSettingManagement appSetting, ILoggerService logger)
        {
            _NetworkDiscovery = networkDiscovery;
            _AppSetting = appSetting;
            _Logger = logger;
        }

        /// <summary>
        /// to handle flash led request
        /// </summary>
        /// <param name="request"></param>
        protected override void  Handle(FlashLedRequest request)
        {
            _Logger.Info("Inside the flash led request handler");

            _ScanData = ModelConverter.ToModel<DeviceScanData>(request.Data);

            _Logger.Debug("The scan data in the flash led request handler is : {@scandata}", new object[] { _ScanData });
          
            _SelectedInterface = CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(request, _AppSetting, _NetworkDiscovery, true);

            // When no interface is resolved, the handler stops here and sends no status of its
            // own.
            if (_SelectedInterface == null)
                return;

            var device = _ScanData.GetDcpDevice();

            PniStatus status;

            // True sends ActivateFlashing and false sends DeactivateFlashing; either way the
            // status reported to the client is Ok.
            if(_ScanData.IsFlashing)
            {
                status = CommonUtility.CreateMessage("StartFlashLedCommand", "The device's Led is flashing", Status.Ok);
                _NetworkDiscovery.DoDcpOperationAsync(_SelectedInterface,DcpControlCommand.PnDcp_Ctrl_Blink_LED, DcpControlSubCommand.ActivateFlashing, null, device);
            }
            else
            {
                status = CommonUtility.CreateMessage("StopFlashLedCommand", "The device's Led has stopped flashing", Status.Ok);
                _NetworkDiscovery.DoDcpOperationAsync(_SelectedInterface, DcpControlCommand.PnDcp_Ctrl_Blink_LED, DcpControlSubCommand.DeactivateFlashing, null, device);
            }

            _Logger.Debug("Status of the flash led request is {@status}", new object[] { status });


            request.ClientContext.NotifyData(ModelConverter.ToTransferObjectData(status), 100);
        }
    }
}
