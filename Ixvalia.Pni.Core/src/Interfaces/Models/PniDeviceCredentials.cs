/*
 * Device login plus SNMP credentials. These cover v1/v2c read and read-write community strings,
 * and for v3 a user name with authentication and encryption choices and their passwords.
 */
using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class PniDeviceCredentials : BaseModel
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Holds version 1, 2c or 3, numbered as in SNMPVersion.
        /// </summary>
        public SNMPVersion SNMPVersion { get; set; }

        public string ReadCommunityString { get; set; }

        public string ReadwriteCommunityString { get; set; }

        public string SNMPV3UserName { get; set; }

        public AuthenticationPasswordOption SNMPV3AuthenticationPasswordType { get; set; }

        public string SNMPV3AuthenticationPassword { get; set; }

        public EncryptionPasswordOption SNMPV3EncryptionPasswordType { get; set; }

        public string SNMPV3EncryptionPassword { get; set; }
    }
}
