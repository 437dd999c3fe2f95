/*
 * Carries IP address, subnet mask, router and three DHCP settings as six named action parameters.
 * GetActionParameters always returns all six, sending null as an empty string.
 * LoadActionParameters copies values back by exact name and leaves other properties as they were.
 * Neither direction checks a value or substitutes a default for empty entries.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.IO;

public class IpConfigurationData : IOActionData
{
    public string IpAddress { get; set; }
    public string SubnetMask { get; set; }
    public string Router { get; set; }
    public string DHCPModeType { get; set; }
    public string DHCPModeTypeValue { get; set; }
    public string DHCPMode { get; set; }

    /// <summary>
    /// The first three names equal those in DeviceInformationData, so those entries load into
    /// either class. The DHCP names here contain spaces and do not match DeviceInformationData's
    /// DHCPModeType.
    /// </summary>
    public const string IpAddressParameterName = "IPAddress";
    public const string SubnetParameterName = "Subnet";
    public const string RouterParameterName = "Router";
    public const string DHCPModeTypeParameterName = "DHCP Mode Type";
    public const string DHCPModeTypeValueParameterName = "DHCP Mode Type Value";
    public const string DHCPModeParameterName = "DHCP Mode";
    
    /// <summary>
    /// DHCP Mode is emitted before the two mode-type entries, which differs from the property
    /// order.
    /// </summary>
    public override IList<ActionParameterData> GetActionParameters()
    {
        return new List<ActionParameterData>
        {
            GetActionParameter(IpAddressParameterName, IpAddress),
            GetActionParameter(SubnetParameterName, SubnetMask),
            GetActionParameter(RouterParameterName, Router),
            GetActionParameter(DHCPModeParameterName, DHCPMode),
            GetActionParameter(DHCPModeTypeParameterName, DHCPModeType),
            GetActionParameter(DHCPModeTypeValueParameterName, DHCPModeTypeValue),
        };
    }
        
    private ActionParameterData GetActionParameter(string parameterName, string parameterValue)
    {
        if (string.IsNullOrEmpty(parameterValue))
        {
            parameterValue = string.Empty;
        }

        return new ActionParameterData
        {
            Name = parameterName,
            Value = parameterValue
        };
    }

    /// <summary>
    /// Unknown names are ignored, and a duplicate name lets the last value win.
    /// </summary>
    public override void LoadActionParameters(IList<ActionParameterData> actionParameters)
    {
        foreach (var actionParameter in actionParameters)
        {
            switch (actionParameter.Name)
            {
                case RouterParameterName:
                    Router = actionParameter.Value;
                    break;

                case IpAddressParameterName:
                    IpAddress = actionParameter.Value;
                    break;

                case SubnetParameterName:
                    SubnetMask = actionParameter.Value;
                    break;

                case DHCPModeParameterName:
                    DHCPMode = actionParameter.Value;
                    break;
                        
                case DHCPModeTypeParameterName:
                    DHCPModeType = actionParameter.Value;
                    break;

                case DHCPModeTypeValueParameterName:
                    DHCPModeTypeValue = actionParameter.Value;
                    break;
                        
            }
        }
    }
}
