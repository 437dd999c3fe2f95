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
    /// <summary>
    /// Request carrying the device data whose IP settings are to be set; the payload is read as a
    /// DeviceScanData.
    /// </summary>
    public class SetIpAddressRequest : ApiBaseRequest { }

    public class SetIpAddressRequestHandler : RequestHandler<SetIpAddressRequest>
    {
        private INetworkDiscovery _NetworkDiscovery;
        private IAppSettingManagement? _AppSetting;
        private IScanInterface _SelectedInterface = null;

        public SetIpAddressRequestHandler(INetworkDiscovery networkDiscovery, IAppSettingManagement? appSetting)
        {
            _NetworkDiscovery = networkDiscovery;
            _AppSetting = appSetting;
        }

        /// <summary>
        /// Same flow as the DHCP handler, but with the ControlIp sub command and the DCP view of
        /// the device.
        /// </summary>
        protected override async void Handle(SetIpAddressRequest request)
        {
            var _Device = request.Data.ToModel<DeviceScanData>();
            // Null means the interface, protocol or driver check failed and the client has already
            // been told why.
            _SelectedInterface = CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(request, _AppSetting, _NetworkDiscovery);

            if (_SelectedInterface is null)
            {
                return;
            }

            var device = _Device.GetDcpDevice();

            if (!_NetworkDiscovery.ValidateDcpSetParameters(device, DcpControlCommand.ResetFactorySettings, DcpControlSubCommand.ControlIp))
            {
                var status = CommonUtility.CreateMessage("IpParametersInvalid", "The ip parameters are invalid", Status.Fail);

                request.ClientContext.NotifyData(status.ToTransferObjectData(), 100);
                return;
            }

            // Not awaited; the success message after the one second delay does not reflect the
            // result of the operation.
            _NetworkDiscovery.DoDcpOperationAsync(_SelectedInterface, DcpControlCommand.ResetFactorySettings, DcpControlSubCommand.ControlIp, device: device);
            await Task.Delay(1000).ConfigureAwait(false);

            var respositiveDeviceAReset = CommonUtility.CreateMessage("IpParametersSet", "The ip parameters are set successfully", Status.Success);

            request.ClientContext.NotifyData(respositiveDeviceAReset.ToTransferObjectData(), 100, false);
        }
    }
}
