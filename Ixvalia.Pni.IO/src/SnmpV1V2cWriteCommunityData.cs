/*
 * Maps a security name and a v1/v2c read/write community through the reflection-based base class.
 * The security name is set to a fixed string in the constructor and cannot be assigned by callers.
 */
namespace Ixvalia.Pni.IO;

public class SnmpV1V2cWriteCommunityData : IOActionDataGeneric<SnmpV1V2cWriteCommunityData>
{
    public const string SecurityNameParameterName = "Security name";
    public const string SNMPV1V2cWriteCommunityParameterName = "SNMP v1/v2c read/write community";

    public SnmpV1V2cWriteCommunityData()
    {
            
        PropertyMap.Add(SecurityNameParameterName, "SecurityName");
        PropertyMap.Add(SNMPV1V2cWriteCommunityParameterName, "SNMPV1V2cWriteCommunity");
        SecurityName = "SIMATICNETWR";
    }
        
    public string SecurityName { get; private set; }
    public string SNMPV1V2cWriteCommunity { get; set; }
}
