using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Logger;
using System.Net.NetworkInformation;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces.Models;
using MediatR;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// Class that defines the Ping request from client.
    /// </summary>
    public class PingRequest : ApiBaseRequest
    {
        /// <summary>
        /// Its payload holds the devices to ping; each result and a final end-of-scan status are
        /// sent back to the same client context.
        /// </summary>
        public PingRequest()
        {

        }
    }
}
