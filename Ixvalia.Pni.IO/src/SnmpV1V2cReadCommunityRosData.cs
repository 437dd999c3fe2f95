/*
 * Maps a security name, a v1/v2c read community and a monitoring-access flag through the
 * reflection-based base class, with the security name fixed in the constructor.
 */
namespace Ixvalia.Pni.IO;

public class SnmpV1V2cReadCommunityRosData : IOActionDataGeneric<SnmpV1V2cReadCommunityRosData>
{
    public const string SecurityNameParameterName = "Security name";
    /// <summary>
    /// The trailing space in this name and the next is part of the key, so an incoming Name must
    /// include it to match.
    /// </summary>
    public const string SnmpV1V2CReadCommunityParameterName = "SNMP v1 / v2c read community ";
    public const string UseForMonitoringAccessParameterName = "Use for monitoring access ";
    public SnmpV1V2cReadCommunityRosData()
    {
        PropertyMap.Add(SecurityNameParameterName, "SecurityName");
        PropertyMap.Add(SnmpV1V2CReadCommunityParameterName, "SnmpV1V2cReadCommunity");
        PropertyMap.Add(UseForMonitoringAccessParameterName, "UseForMonitoringAccess");
        SecurityName = "SIMATICNETRD";
    }

    public string SecurityName { get; private set; }
    public string SnmpV1V2cReadCommunity { get; set; }
    public string UseForMonitoringAccess { get; set; }
}
