/*
 * Handles a request to set a scanned device's IP parameters. An RTLS device is handed to
 * CommonUtility.ConfigureRtlsDevice with SetIp, and nothing else runs. Any other device needs a
 * valid scan interface from the admin settings, has its parameters checked by
 * ValidateDcpSetParameters with the ControlIp sub-command, and is then sent that DCP command. The
 * client gets a Fail status on invalid parameters, or a Success status about one second after the
 * command is started.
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
    public class SetIpAddressRequest : ApiBaseRequest { }

    public class SetIpAddressRequestHandler : RequestHandler<SetIpAddressRequest>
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

        public SetIpAddressRequestHandler(INetworkDiscovery networkDiscovery, IAppSettingManagement? appSetting, IRtlsConfigService rtlsConfigService,
            IDeviceInformationModelService informationModelService, ILoggerService logger)
        {
            _NetworkDiscovery = networkDiscovery;
            _AppSetting = appSetting;
            _RtlsConfigService = rtlsConfigService;
            _InformationModelService = informationModelService;
            _Logger = logger;
        }

        protected override async void Handle(SetIpAddressRequest request)
        {
            var _Device = request.Data.ToModel<DeviceScanData>();
            if (CommonUtility.ConfigureRtlsDevice(_Device, ControlOperations.SetIp, _RtlsConfigService, _InformationModelService, _Logger, request.ClientContext))
            {
                return;
            }
            // Failure statuses for a missing interface, protocol or driver are sent inside this
            // call, so only a return is needed below.
            _SelectedInterface = CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(request, _AppSetting, _NetworkDiscovery);

            if (_SelectedInterface is null)
            {
                return;
            }

            // The DCP form from GetDcpDevice is what both validation and the command receive.
            var device = _Device.GetDcpDevice();

            if (!_NetworkDiscovery.ValidateDcpSetParameters(device, DcpControlCommand.ResetFactorySettings, DcpControlSubCommand.ControlIp))
            {
                var status = CommonUtility.CreateMessage("IpParametersInvalid", "The ip parameters are invalid", Status.Fail);

                request.ClientContext.NotifyData(status.ToTransferObjectData(), 100);
                return;
            }

            // The command is started without awaiting it, and the one-second delay is the only
            // wait before success is reported.
            _NetworkDiscovery.DoDcpOperationAsync(_SelectedInterface, DcpControlCommand.ResetFactorySettings, DcpControlSubCommand.ControlIp, null, device);
            await Task.Delay(1000).ConfigureAwait(false);

            var successMessage = CommonUtility.CreateMessage("IpParametersSet", "The ip parameters are set successfully", Status.Success);

            request.ClientContext.NotifyData(successMessage.ToTransferObjectData(), 100, false);
        }
    }
}
