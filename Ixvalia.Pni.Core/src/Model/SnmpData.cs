/*
 * Flat SNMP settings kept as strings, covering v1/v2c community strings and v3 group, user,
 * protocol and password fields. Two bools mark whether v1 and v3 are required.
 */
namespace Ixvalia.Pni.Core.Model
{
    public class SnmpData
    {
        public string SnmpVersion { get; set; }
        public string IsSnmpV1V2ReadOnly { get; set; }
        public string ReadCommunityString { get; set; }
        public string WriteCommunityString { get; set; }
        public string GroupName { get; set; }
        public string SecurityLevel { get; set; }
        public string GroupRead { get; set; }
        public string GroupWrite { get; set; }
        public string GroupPersistence { get; set; }
        public string UserName { get; set; }
        public string Protocol { get; set; }
        public string PrivacyProtocol { get; set; }
        public string UserPersistence { get; set; }
        public string AuthenticationPassword { get; set; }
        /// <summary>
        /// Each password and its Confirmation field are separate strings, and this class doesn't
        /// compare them.
        /// </summary>
        public string AuthenticationConfirmation { get; set; }
        public string PrivacyPassword { get; set; }
        public string PrivacyConfirmation { get; set; }
        public bool IsSnmpVersion1Required { get; set; }
        public bool IsSnmpVersion3Required { get; set; }
    }
}
