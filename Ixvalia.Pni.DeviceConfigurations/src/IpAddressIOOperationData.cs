/*
 * Converts an IP address configuration into three named action parameters (address, subnet mask,
 * router) and reads such parameters back into the same configuration object.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using System.Collections.Generic;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class IpAddressIOOperationData : IOActionData
    {
        private readonly IpAddressConfiguration _ConfigurationData;

        public const string IpAddressParameterName = "IPAddress";
        public const string SubnetParameterName = "Subnet";
        public const string RouterParameterName = "Router";

        public IpAddressIOOperationData(IpAddressConfiguration configuration)
        {
            _ConfigurationData = configuration;
        }

        public override IList<ActionParameterData> GetActionParameters()
        {
            return new List<ActionParameterData>
            {
                GetActionParameter(IpAddressParameterName,_ConfigurationData.IpAddress),
                GetActionParameter(SubnetParameterName,_ConfigurationData.SubnetMask),
                GetActionParameter(RouterParameterName,_ConfigurationData.Router)
            };
        }

        /// <summary>
        /// The values are written into the configuration object passed to the constructor. Names
        /// that match none of the three constants are skipped, and if a name repeats, its last
        /// value wins.
        /// </summary>
        public override void LoadActionParameters(IList<ActionParameterData> actionParameters)
        {
            foreach (var parameterData in actionParameters)
            {
                switch (parameterData.Name)
                {
                    case RouterParameterName:
                        _ConfigurationData.Router = parameterData.Value;
                        break;
                    case IpAddressParameterName:
                        _ConfigurationData.IpAddress = parameterData.Value;
                        break;
                    case SubnetParameterName:
                        _ConfigurationData.SubnetMask = parameterData.Value;
                        break;
                    default:
                        continue;
                }
            }
        }
    }
}
