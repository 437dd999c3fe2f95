/*
 * Maps six SNMPv3 user settings, including the authentication and privacy passwords, to properties
 * through the reflection-based base class. Each is emitted as a plain string Value, with null
 * properties sent as empty strings.
 */
namespace Ixvalia.Pni.IO;

public class SnmpServerVersion3Data : IOActionDataGeneric<SnmpServerVersion3Data>
{
    public const string AuthenticationProtocolParameterName = "Authentication protocol";
    public const string PrivacyProtocolParameterName = "Privacy protocol";
    public const string UserNameParameterName = "User name";
    public const string GroupNameParameterName = "Group name";
    public const string AuthenticationPasswordParameterName = "Authentication password";
    public const string PrivacyPasswordParameterName = "Privacy password";

    /// <summary>
    /// Each key must equal an incoming Name exactly, spaces and case included. Each value must name
    /// a public property here, or the pair is skipped in both directions.
    /// </summary>
    public SnmpServerVersion3Data()
    {
        PropertyMap.Add(AuthenticationProtocolParameterName, "AuthenticationProtocol");
        PropertyMap.Add(PrivacyProtocolParameterName, "PrivacyProtocol");
        PropertyMap.Add(UserNameParameterName, "UserName");
        PropertyMap.Add(GroupNameParameterName, "GroupName");
        PropertyMap.Add(AuthenticationPasswordParameterName, "AuthenticationPassword");
        PropertyMap.Add(PrivacyPasswordParameterName, "PrivacyPassword");
    }
    public string AuthenticationProtocol { get; set; }
    public string PrivacyProtocol { get; set; }
    public string UserName { get; set; }
    public string GroupName { get; set; }
    public string AuthenticationPassword { get; set; }
    public string PrivacyPassword { get; set; }

}
