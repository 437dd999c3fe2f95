/*
 * Handles a request to set a device's station name over DCP. Unlike the IP and DHCP handlers, it
 * has no RTLS branch. Every request needs a valid scan interface and passes through
 * ValidateDcpSetParameters with the ControlName sub-command. It gets a Fail status on invalid
 * parameters, or a Success status after the command is started and a one-second delay.
 */
using MediatR;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using System;
using System.Threading.Tasks;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class SetProfinetNameRequest : ApiBaseRequest { }

    public class SetProfinetNameRequestHandler : RequestHandler<SetProfinetNameRequest>
    {
        private readonly INetworkDiscovery _NetworkDiscovery;
        private IAppSettingManagement? _AppSetting;

        private IScanInterface _SelectedInterface = null;

        public SetProfinetNameRequestHandler(INetworkDiscovery networkDiscovery, IAppSettingManagement? appSetting)
        {
            _NetworkDiscovery = networkDiscovery;
            _AppSetting = appSetting;
        }

        protected override async void Handle(SetProfinetNameRequest request)
        {
            var _Device = request.Data.ToModel<DeviceScanData>();
            // Failure statuses for a missing interface, protocol or driver are sent inside this
            // call.
            _SelectedInterface = CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(request, _AppSetting, _NetworkDiscovery);

            if (_SelectedInterface is null)
            {
                return;
            }

            var device = _Device.GetDcpDevice();

            if (!_NetworkDiscovery.ValidateDcpSetParameters(device, DcpControlCommand.ResetFactorySettings, DcpControlSubCommand.ControlName))
            {
                var status = CommonUtility.CreateMessage("StationNameParametersInvalid", "The station name is invalid", Status.Fail);

                request.ClientContext.NotifyData(status.ToTransferObjectData(), 100);
                return;
            }

            // Started without awaiting; the success message is built before the delay and sent
            // after it.
            _NetworkDiscovery.DoDcpOperationAsync(_SelectedInterface, DcpControlCommand.ResetFactorySettings, DcpControlSubCommand.ControlName, null, device);

            var successMessage = CommonUtility.CreateMessage("StationNameParametersSet", "The station name is set successfully", Status.Success);

            await Task.Delay(1000).ConfigureAwait(false);

            request.ClientContext.NotifyData(successMessage.ToTransferObjectData(), 100, false);
        }
    }
}
