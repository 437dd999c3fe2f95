/*
 * Checks whether each device in a request can be reached at its IP address and reports the result
 * to the client. Handle converts the request data to a device list. For each device it builds a
 * status keyed by MAC address: Device with "Connected" when the check succeeds, or Network with
 * "NetworkFailure" when it fails. Failures are also logged as warnings.
 */
using MediatR;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.DeviceConfigurations;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Utilities;
using System.Linq;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class CheckConnectionHandler : RequestHandler<CheckConnectionRequest>
    {
        private EventLogger _Log;

        public CheckConnectionHandler(ILoggerService logger)
        {
            // If the logger or its EventLogger is null, the whole chain short-circuits and _Log
            // stays null. The later `_Log?.` call then skips the warning.
            _Log = logger?.EventLogger?.ForClass<CheckConnectionHandler>()
                .ForScenario(LogScenario.BackgroundOperation).ForSession(string.Empty);
        }

        protected override void Handle(CheckConnectionRequest request)
        {
            var requestData = ModelConverter.ToModel<PniDeviceRequestData>(request.Data);
            // Null data, a null device list or an empty list sends no notifications at all.
            if (null != requestData && null != requestData.Devices && requestData.Devices.Any())
            {
                requestData.Devices.ForEach(d =>
                {
                    bool connected = NetworkUtility.CheckConnection(d.IpConfiguration.IpAddress, 3);
                    var status = new DeviceStatus(d.MacAddress, 
                        connected ? DeviceStatusType.Device : DeviceStatusType.Network,
                        connected ? "Connected" : "NetworkFailure", "", false);
                    
                    if(!connected)
                    {
                        _Log?.WarningEvent(LogScenarioEvent.Undef, "{Device}:{IPAddress}", d.MacAddress, d.IpConfiguration);
                    }

                    // Every device sends one notification, whether it is connected or not, so the
                    // client gets one status per requested device.
                    request.ClientContext.NotifyData(status.ToTransferObjectData(), 100);
                });
            }
        }
    }
}
