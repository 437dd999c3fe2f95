/*
 * Maps a security name and a v1/v2c read community through the reflection-based base class. The
 * security name is fixed in the constructor and has a private setter, so new instances emit the
 * same value.
 */
namespace Ixvalia.Pni.IO;

public class SnmpV1V2cReadCommunityData : IOActionDataGeneric<SnmpV1V2cReadCommunityData>
{
    public const string SecurityNameParameterName = "Security name";
    public const string SNMPV1V2cReadCommunityParameterName = "SNMP v1/v2c read community";

    public SnmpV1V2cReadCommunityData()
    {
        PropertyMap.Add(SecurityNameParameterName, "SecurityName");
        PropertyMap.Add(SNMPV1V2cReadCommunityParameterName, "SNMPV1V2cReadCommunity");
        SecurityName = "SIMATICNETRD";
    }

    public string SecurityName { get; private set; }
    public string SNMPV1V2cReadCommunity { get; set; }
}
