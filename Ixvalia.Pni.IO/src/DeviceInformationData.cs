/*
 * Holds device identity and IP settings that travel as named action parameters.
 * GetActionParameters always emits all twelve entries in a fixed order, with any null or empty
 * property sent as an empty string. LoadActionParameters matches incoming names against the same
 * constants and fills the matching property. DeviceType, SerialNumber, SoftwareVersion, IpAddress
 * and Subnet have private setters, so callers fill them only through LoadActionParameters.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.IO;

public class DeviceInformationData : IOActionData
{
    public string PhysicalAddress { get; set; }
    public string DeviceType { get; private set; }
    public string SerialNumber { get; private set; }
    public string SoftwareVersion { get; private set; }
    public string IpAddress { get; private set; }
    public string Subnet { get; private set; }
    public string Gateway { get; set; }
    public string DhcpOption { get; set; }
    public string ArticleNumber { get; set; }

    public string DhcpMode { get; set; }
    public string DhcpClientId { get; set; }

    public string DeviceFamilyType { get; set; }



    /// <summary>
    /// Each name must match an incoming Name exactly, spaces and case included, because loading
    /// uses a string switch on these constants.
    /// </summary>
    public const string MacAddressParameterName = "Mac-address";
    public const string DeviceTypeParameterName = "Device Type";
    public const string SerialNumberParameterName = "Device SerialNumber";
    public const string SoftwareVersionParameterName = "Software version";
    public const string SubnetParameterName = "Subnet";
    public const string IPAddressParameterName = "IPAddress";
    public const string GatewayAddressParameterName = "Router";
    public const string IsDhcpEnabledParameterName = "IsDHCPInterface";
    public const string DHCPModeTypeParameterName = "DHCPModeType";
    public const string DHCPClientIDParameterName = $"DHCPClientID";
    public const string ArticleNumberParameterName = "Article number";
    public const string DeviceFamilyParameterName = "DeviceFamily";


    /// <summary>
    /// Substituted on load for an empty Subnet, IPAddress or Router value, so those properties
    /// never hold "" after loading. A null value is kept as null.
    /// </summary>
    public const string DefaultIp = "0.0.0.0";

    /// <summary>
    /// This list fixes the order of entries sent. ArticleNumber comes before DHCPModeType and
    /// DHCPClientID here, unlike in the constant declarations.
    /// </summary>
    public override IList<ActionParameterData> GetActionParameters()
    {
        return new List<ActionParameterData>
        {
            GetActionParameter(MacAddressParameterName, PhysicalAddress),
            GetActionParameter(DeviceTypeParameterName, DeviceType),
            GetActionParameter(SerialNumberParameterName, SerialNumber),
            GetActionParameter(SoftwareVersionParameterName, SoftwareVersion),
            GetActionParameter(SubnetParameterName, Subnet),
            GetActionParameter(IPAddressParameterName, IpAddress),
            GetActionParameter(GatewayAddressParameterName, Gateway),
            GetActionParameter(IsDhcpEnabledParameterName, DhcpOption),
            GetActionParameter(ArticleNumberParameterName, ArticleNumber),
            GetActionParameter(DHCPModeTypeParameterName, DhcpMode),
            GetActionParameter(DHCPClientIDParameterName, DhcpClientId),
            GetActionParameter(DeviceFamilyParameterName, DeviceFamilyType)
        };
    }
        
    /// <summary>
    /// Maps null to an empty string so every emitted entry has a non-null Value.
    /// </summary>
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
    /// Names matching no constant are ignored, and properties not named in the list keep their
    /// values. When a name repeats, the last value wins.
    /// </summary>
    public override void LoadActionParameters(IList<ActionParameterData> actionParameters)
    {
        foreach (var actionParameter in actionParameters)
        {
            switch (actionParameter.Name)
            {
                case MacAddressParameterName:
                    PhysicalAddress = actionParameter.Value;
                    break;

                case DeviceTypeParameterName:
                    DeviceType = actionParameter.Value;
                    break;

                case SerialNumberParameterName:
                    SerialNumber = actionParameter.Value;
                    break;

                case SoftwareVersionParameterName:
                    SoftwareVersion = actionParameter.Value;
                    break;

                case SubnetParameterName:
                    Subnet = actionParameter.Value == "" ? DefaultIp : actionParameter.Value;
                    break;

                case IPAddressParameterName:
                    IpAddress = actionParameter.Value == "" ? DefaultIp : actionParameter.Value;
                    break;

                case GatewayAddressParameterName:
                    Gateway = actionParameter.Value == "" ? DefaultIp : actionParameter.Value;
                    break;

                case IsDhcpEnabledParameterName:
                    DhcpOption = actionParameter.Value;
                    break;

                case ArticleNumberParameterName:
                    ArticleNumber = actionParameter.Value;
                    break;
                            
                case DHCPClientIDParameterName:
                    DhcpClientId = actionParameter.Value;
                    break;

                case DHCPModeTypeParameterName:
                    DhcpMode = actionParameter.Value;
                    break;

                case DeviceFamilyParameterName:
                    DeviceFamilyType = actionParameter.Value;
                    break;
            }
        }
    }
}
