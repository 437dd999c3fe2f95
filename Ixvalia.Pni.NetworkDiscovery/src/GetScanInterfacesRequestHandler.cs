/*
 * Answers a request for the system's scan interfaces by reading them from the discovery service,
 * converting each to a PniScanInterface model and sending the filtered collection to the client.
 * Interfaces whose model lacks a physical address or a name are dropped.
 */
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Converters;
using System.Linq.Expressions;
using Ixvalia.Pni.Logger;
using MediatR;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// To handle getting scan interfaces
    /// </summary>
    public class GetScanInterfacesRequestHandler : RequestHandler<GetScanInterfacesRequest>
    {
        private readonly INetworkDiscovery _NetworkDiscovery;
        private ILoggerService _Logger;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="networkDiscovery"> </param>
        public GetScanInterfacesRequestHandler(INetworkDiscovery networkDiscovery, ILoggerService logger)
        {
            _NetworkDiscovery = networkDiscovery;
            _Logger = logger;
        }

        /// <summary>
        /// To handle get scan interfaces .
        /// </summary>
        /// <param name="request"></param>
        protected override void Handle(GetScanInterfacesRequest request)
        {
            _Logger.Info("Inside the get scan interfaces request handler");


            PniScanInterfaces scanInterfaces = GetScanInterfaces();

            // Only a null from discovery suppresses the reply; if every interface is filtered out,
            // an empty collection is still sent.
            if (scanInterfaces != null) 
            {
                _Logger.Debug("Scan interfaces are {@scanInterface}", new object[] { scanInterfaces });
                request.ClientContext.NotifyData(ModelConverter.ToTransferObjectData(scanInterfaces), 100);
            }
                
        }

        /// <summary>
        /// gets the scan interfaces available in the system.
        /// </summary>

        private PniScanInterfaces GetScanInterfaces()
        {
            PniScanInterfaces ScanInterfaces = new PniScanInterfaces();

            var scanInterfaces = _NetworkDiscovery.GetScanInterfaces();

            // Null is passed on rather than an empty collection, so the caller can tell a missing
            // list apart from a list with nothing usable in it.
            if (scanInterfaces == null)
                return null;

            foreach (var scanInterface in scanInterfaces)
            {
                PniScanInterface model = scanInterface.GetModel();
                // Both fields must be non-empty. For example, a model with a name but an empty
                // PhysicalAddress is skipped, as is one with an address but a null Name.
                if (!(string.IsNullOrEmpty(model.PhysicalAddress) || string.IsNullOrEmpty(model.Name)))
                {
                    ScanInterfaces.Value.Add(model);
                }
            }

            return ScanInterfaces;
        }
    }
}
