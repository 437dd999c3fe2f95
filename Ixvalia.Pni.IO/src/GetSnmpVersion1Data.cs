/*
 * Reflection-mapped holder for SNMP v1/v2c settings. Each constructor entry pairs a parameter name
 * with a property name on this class, and the generic base uses those pairs to emit and load
 * values. Protocol is mapped under its own name and has a private setter, so callers cannot assign
 * it directly.
 */
namespace Ixvalia.Pni.IO
{
    public class GetSnmpVersion1Data : IOActionDataGeneric<GetSnmpVersion1Data>
    {
        private const string ProtocolParameterName = "Protocol";
        private const string SnmpV1V2ReadOnlyParameterName = "Snmp v1 v2c read only";
        public const string SNMPV1V2cReadCommunityParameterName = "SNMP v1/v2c read community";
        public const string SNMPV1V2cWriteCommunityParameterName = "SNMP v1/v2c read/write community";

        public GetSnmpVersion1Data()
        {
            PropertyMap.Add(ProtocolParameterName, ProtocolParameterName);
            PropertyMap.Add(SnmpV1V2ReadOnlyParameterName, "SnmpV1V2ReadOnly");
            PropertyMap.Add(SNMPV1V2cReadCommunityParameterName, "SNMPV1V2cReadCommunity");
            PropertyMap.Add(SNMPV1V2cWriteCommunityParameterName, "SNMPV1V2cWriteCommunity");
        }
        public string Protocol { get; private set; }
        public string SnmpV1V2ReadOnly { get; set; }
        public string SNMPV1V2cReadCommunity { get; set; }
        public string SNMPV1V2cWriteCommunity { get; set; }
    }
}
