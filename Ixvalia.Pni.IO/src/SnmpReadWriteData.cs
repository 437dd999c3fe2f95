/*
 * Maps five SNMP group settings to properties through the reflection-based base class:
 * authentication protocol, privacy protocol, group name, read and write.
 */
namespace Ixvalia.Pni.IO;

public class SnmpReadWriteData : IOActionDataGeneric<SnmpReadWriteData>
{
    public const string AuthenticationProtocolParameterName = "Authentication protocol";
    public const string PrivacyProtocolParameterName = "Privacy protocol";
    public const string GroupNameParameterName = "Group name";
    public const string ReadParameterName = "Read";
    public const string WriteNameParameterName = "Write";

    public SnmpReadWriteData()
    {
            
        PropertyMap.Add(AuthenticationProtocolParameterName, "AuthenticationProtocol");
        PropertyMap.Add(PrivacyProtocolParameterName, "PrivacyProtocol");
        PropertyMap.Add(GroupNameParameterName, "GroupName");
        // Read and Write use the parameter name as the property name, which works only while the
        // two strings stay equal. A mismatch is skipped silently by the base class.
        PropertyMap.Add(ReadParameterName, ReadParameterName);
        PropertyMap.Add(WriteNameParameterName, WriteNameParameterName);
    }
    public string AuthenticationProtocol { get; set; }
    public string PrivacyProtocol { get; set; }
    public string GroupName { get; set; }
    public string Read { get; set; }
    public string Write { get; set; }
    
}
