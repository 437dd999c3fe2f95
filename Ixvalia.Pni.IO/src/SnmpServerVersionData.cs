/*
 * Maps Protocol and the v1/v2c read-only setting through the reflection-based base class. Unlike
 * GetSnmpVersion1Data, Protocol here has a public setter.
 */
namespace Ixvalia.Pni.IO;

public class SnmpServerVersionData : IOActionDataGeneric<SnmpServerVersionData>
{
    private const string ProtocolParameterName = "Protocol";
    private const string SnmpV1V2ReadOnlyParameterName = "Snmp v1 v2c read only";

    public SnmpServerVersionData()
    {
        PropertyMap.Add(ProtocolParameterName, ProtocolParameterName);
        PropertyMap.Add(SnmpV1V2ReadOnlyParameterName, "SnmpV1V2ReadOnly");
    }

    public string Protocol { get; set; }
    public string SnmpV1V2ReadOnly { get; set; }
}
