using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Logger;
using System.Net.NetworkInformation;
using Ixvalia.Pni.Converters;
using MediatR;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// Class that defines the request from client to open devices in the system defined browser.
    /// </summary>
    public class OpenSystemDefinedBrowserRequest : ApiBaseRequest
    {
        /// <summary>
        /// Carries its payload in the inherited request data, which the handler reads as device
        /// configuration data holding the list of selected devices.
        /// </summary>
        public OpenSystemDefinedBrowserRequest()
        {

        }
    }
}
