/*
 * Maps one parameter named "DHCP Mode" to the DHCPMode property through the reflection-based base
 * class. The three mode strings are constants that this class does not apply.
 */
namespace Ixvalia.Pni.IO;

public class GetDhcpParametersData : IOActionDataGeneric<GetDhcpParametersData>
{
    public const string DhcpStaticMode = "Static";
    public const string DhcpDynamicMode = "Dynamic";
    public const string DhcpMode = "DHCP";
    public const string DHCPModeParameterName = "DHCP Mode";
    public GetDhcpParametersData()
    {
        PropertyMap.Add(DHCPModeParameterName, "DHCPMode");
    }

    public string DHCPMode { get; set; }
}
