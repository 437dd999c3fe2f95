using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using MediatR;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.IO.Common;
using Ixvalia.Pni.IO;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// This class is to handle the response of get all available ip addresses request
    /// </summary>
    public class GetAllAvailableIpAddressesHandler : RequestHandler<GetAllAvailableIpAddressesRequest>
    {
        private INetworkDiscovery _NetworkDiscovery;
        /// <summary>
        /// Created once in the constructor and never cleared, so a second request on the same
        /// handler instance appends the same addresses again.
        /// </summary>
        private AllAvailableIpAddresses _AllAvailableIpAddresses;

        /// <summary>
        /// the Constructor.
        /// </summary>
        /// <param name="networkDiscovery"></param>
        public GetAllAvailableIpAddressesHandler(INetworkDiscovery networkDiscovery)
        {
            _NetworkDiscovery = networkDiscovery;

            _AllAvailableIpAddresses = new AllAvailableIpAddresses();
        }

        /// <summary>
        /// This will be used to handle get all available ip addresses request
        /// </summary>
        /// <param name="request"></param>
        protected override void Handle(GetAllAvailableIpAddressesRequest request)
        {
            // A null request gets no reply at all.
            if (request == null )
                return;

            GetAllIpAddressesWithSubnet();

            request.ClientContext.NotifyData(ModelConverter.ToTransferObjectData(_AllAvailableIpAddresses), 100);
        }

        /// <summary>
        /// To get the Ip Address along with the subnet
        /// </summary>
        private void GetAllIpAddressesWithSubnet()
        {
            // A null interface list is not an error: the client still gets an object, with an
            // empty list.
            var scanInterfaces = _NetworkDiscovery.GetScanInterfaces();

            if(scanInterfaces != null)
            {
                foreach(var nic in scanInterfaces)
                {
                    var uniCastIpAddress = nic.UnicastIpAddressCollection;

                    foreach (var ipAdddress in uniCastIpAddress)
                    {
                        // Only IPv6 is excluded, so every other address family is listed, with
                        // IPv4 as the usual case.
                        if (ipAdddress.Address.AddressFamily != AddressFamily.InterNetworkV6)
                        {
                            var ip = ipAdddress.Address?.ToString() + "/" + ipAdddress.PrefixLength.ToString();

                            _AllAvailableIpAddresses.IpAddresses.Add(ip);
                        }
                    }
                }
            }

            
        }
    }
}
