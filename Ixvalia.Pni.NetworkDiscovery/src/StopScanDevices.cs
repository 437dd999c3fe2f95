/*
 * Handles a stop-scan request by passing it straight to the discovery service's StopScan; no
 * status is sent back to the client.
 */
using MediatR;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class StopScanDevicesRequest : ApiBaseRequest { }

    public class StopScanDevicesRequestHandler : RequestHandler<StopScanDevicesRequest>
    {
        private readonly INetworkDiscovery _NetworkDiscovery;

        public StopScanDevicesRequestHandler(INetworkDiscovery networkDiscovery)
        {
            _NetworkDiscovery = networkDiscovery;
        }

        protected override void Handle(StopScanDevicesRequest request)
        {
            _NetworkDiscovery.StopScan();
        }
    }
}
