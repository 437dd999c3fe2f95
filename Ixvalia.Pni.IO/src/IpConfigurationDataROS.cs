/*
 * Carries IP address, subnet mask, router and a Yes/No DHCP flag as four named action parameters.
 * It uses the protected helper of IOActionData to send null values as empty strings.
 * LoadActionParameters copies values back by exact name without checking that the DHCP value is
 * one of the two constants.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.IO;

public class IpConfigurationDataROS : IOActionData
{
    public string IpAddress { get; set; }
    public string SubnetMask { get; set; }
    public string Router { get; set; }
    public string DhcpMode { get; set; }

    public const string DisableDhcp = "No";

    public const string EnableDhcp = "Yes";

    /// <summary>
    /// A new instance sends DHCP Mode = "No" until changed. A loaded empty value replaces it with
    /// "".
    /// </summary>
    public IpConfigurationDataROS()
    {
        DhcpMode = DisableDhcp;
    }

    //Parameter Names
    public const string IpAddressParameterName = "IPAddress";
    public const string SubnetParameterName = "Subnet";
    public const string RouterParameterName = "Router";
    /// <summary>
    /// Same string as the DHCP mode name in GetDhcpParametersData and IpConfigurationData.
    /// </summary>
    public const string DhcpModeParameterName = "DHCP Mode";

    public override IList<ActionParameterData> GetActionParameters()
    {
        return new List<ActionParameterData>
        {
            GetActionParameter(IpAddressParameterName, IpAddress),
            GetActionParameter(SubnetParameterName, SubnetMask),
            GetActionParameter(RouterParameterName, Router),
            GetActionParameter(DhcpModeParameterName, DhcpMode)
        };
    }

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

                case DhcpModeParameterName:
                    DhcpMode = actionParameter.Value;
                    break;
            }
        }
    }
}
