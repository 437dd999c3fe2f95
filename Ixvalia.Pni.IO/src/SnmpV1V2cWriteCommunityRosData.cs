/*
 * Maps a security name, a v1/v2c read/write community and a configuration-access flag through the
 * reflection-based base class, with the security name fixed in the constructor.
 */
namespace Ixvalia.Pni.IO;

public class SnmpV1V2cWriteCommunityRosData : IOActionDataGeneric<SnmpV1V2cWriteCommunityRosData>
{
    public const string SecurityNameParameterName = "Security name";
    public const string SnmpV1V2cWriteCommunityParameterName = "SNMP v1/v2c read/write community";
    /// <summary>
    /// The leading space is part of the key, so an incoming Name without it does not load this
    /// property.
    /// </summary>
    public const string UseForConfigurationAccessParameterName = " Use for configuration access";

    public SnmpV1V2cWriteCommunityRosData()
    {

        PropertyMap.Add(SecurityNameParameterName, "SecurityName");
        PropertyMap.Add(SnmpV1V2cWriteCommunityParameterName, "SnmpV1V2cWriteCommunity");
        PropertyMap.Add(UseForConfigurationAccessParameterName, "UseForConfigurationAccess");
        SecurityName = "SIMATICNETWR";
    }

    public string SecurityName { get; private set; }
    public string SnmpV1V2cWriteCommunity { get; set; }
    public string UseForConfigurationAccess { get; set; }
}
