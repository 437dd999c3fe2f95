/*
 * Handles a request to switch a scanned device to DHCP. An RTLS device is handed to
 * CommonUtility.ConfigureRtlsDevice with SetDhcp, and nothing else runs. Any other device needs a
 * valid scan interface from the admin settings, has its parameters checked by
 * ValidateDcpSetParameters, and is then sent a DCP control command on that interface. The client
 * gets a Fail status when validation fails, or a Success status about one second after the command
 * is started.
 */
using MediatR;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Rtls.Interfaces;
using System;
using System.Threading.Tasks;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class SetDhcpClientRequest : ApiBaseRequest { }

    public class SetDhcpClientRequestHandler : RequestHandler<SetDhcpClientRequest>
    {
        private INetworkDiscovery _NetworkDiscovery;
        private IAppSettingManagement? _AppSetting;
        /// <summary>
        /// Overwritten on each Handle call from the app settings, and null until the first request
        /// reaches the interface check.
        /// </summary>
        private IScanInterface _SelectedInterface = null;
        private readonly IRtlsConfigService _RtlsConfigService;
        private readonly IDeviceInformationModelService _InformationModelService;
        private readonly ILoggerService _Logger;

        public SetDhcpClientRequestHandler(INetworkDiscovery networkDiscovery, IAppSettingManagement? appSetting, IRtlsConfigService rtlsConfigService,
            IDeviceInformationModelService informationModelService, ILoggerService logger)
        {
            _NetworkDiscovery = networkDiscovery;
            _AppSetting = appSetting;
            _RtlsConfigService = rtlsConfigService;
            _InformationModelService = informationModelService;
            _Logger = logger;
        }

        protected override async void Handle(SetDhcpClientRequest request)
        {
            var _Device = request.Data.ToModel<DeviceScanData>();
            if (CommonUtility.ConfigureRtlsDevice(_Device, ControlOperations.SetDhcp, _RtlsConfigService, _InformationModelService, _Logger, request.ClientContext))
            {
                return;
            }
            // The interface lookup sends its own failure status, so a null result needs only a
            // return here.
            _SelectedInterface = CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(request, _AppSetting, _NetworkDiscovery);

            if (_SelectedInterface is null)
            {
                return;
            }

            // The DHCP form of the scanned device from GetDhcpDevice is what both validation and
            // the command receive.
            var device = _Device.GetDhcpDevice();

            if (!_NetworkDiscovery.ValidateDcpSetParameters(device, DcpControlCommand.ResetFactorySettings, DcpControlSubCommand.ControlDcp))
            {
                var status = CommonUtility.CreateMessage("DhcpParametersInvalid", "The Dhcp parameters are invalid", Status.Fail);

                request.ClientContext.NotifyData(status.ToTransferObjectData(), 100);
                return;
            }

            // The command is started without awaiting it, and the one-second delay that follows is
            // the only wait before success is reported.
            _NetworkDiscovery.DoDcpOperationAsync(_SelectedInterface, DcpControlCommand.ResetFactorySettings, DcpControlSubCommand.ControlDcp, null, device);
            await Task.Delay(1000).ConfigureAwait(false);

            var successMessage = CommonUtility.CreateMessage("DhcpParametersSet", "The Dhcp parameters are set successfully", Status.Success);

            request.ClientContext.NotifyData(successMessage.ToTransferObjectData(), 100, false);
        }
    }
}
