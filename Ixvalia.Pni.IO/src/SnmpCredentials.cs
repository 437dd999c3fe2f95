/*
 * Holds SNMP connection settings serialized under short JSON keys. The constructor applies each
 * argument's default and replaces a null or empty community string with "public" for read or
 * "private" for write. For version 3 it also replaces the passed security level with one derived
 * from the authentication and encryption algorithm choices. Clone rebuilds the object through the
 * same constructor, so the copy goes through the same normalization.
 */
using Newtonsoft.Json;

namespace Ixvalia.Pni.IO
{
    public class SnmpCredentials
    {
        public const int SnmpVersion3 = 3;
        public const int NoAuthAndNoPrivEnabledSecurity = 1;
        public const int AuthAndNoPrivEnabledSecurity = 2;
        public const int AuthAndPrivEnabledSecurity = 3;
        public const int NoAlgorithm = 1;
        public const int DefaultVersion = 2;
        public const int DefaultPort = 161;
        public const int DefaultRetries = 1;
        public const int DefaultTimeOut = 3000;
        public const string DefaultReadCommunityString = "public";
        public const string DefaultWriteCommunityString = "private";
        public const string DefaultUserName = "";
        /// <summary>
        /// Security level 0 lies outside the 1 to 3 range that GetSecurityLevel yields. It survives
        /// only for versions other than 3, where the passed level is stored unchanged.
        /// </summary>
        public const int DefaultSecurityLevel = 0;
        public const int DefaultAuthenticationAlgorithm = 1;
        public const string DefaultAuthenticationPassword = "";
        public const int DefaultEncryptionAlgorithm = 1;
        public const string DefaultEncryptionPassword = "";
        public const string DefaultContextIdentifier = "";

        public SnmpCredentials(int version = DefaultVersion, int port = DefaultPort, int retries = DefaultRetries,
            int timeOut = DefaultTimeOut, string readCommunityString = DefaultReadCommunityString,
            string writeCommunityString = DefaultWriteCommunityString, string userName = DefaultUserName,
            int securityLevel = DefaultSecurityLevel, int authenticationAlgorithm = DefaultAuthenticationAlgorithm,
            string authenticationPassword = DefaultAuthenticationPassword,
            int encryptionAlgorithm = DefaultEncryptionAlgorithm,
            string encryptionPassword = DefaultEncryptionPassword, string contextIdentifier = DefaultContextIdentifier)
        {
            Version = version;
            Retries = retries;
            TimeOut = timeOut;
            Port = port;
            SecurityLevel = securityLevel;
            AuthenticationAlgorithm = authenticationAlgorithm;
            AuthenticationPassword = authenticationPassword;
            EncryptionAlgorithm = encryptionAlgorithm;
            EncrytionPassword = encryptionPassword;
            UserName = userName;
            // Only null and empty strings are replaced; a whitespace-only community string is kept
            // as given.
            if (string.IsNullOrEmpty(writeCommunityString)) writeCommunityString = DefaultWriteCommunityString;
            if (string.IsNullOrEmpty(readCommunityString)) readCommunityString = DefaultReadCommunityString;
            WriteCommunityString = writeCommunityString;
            ReadCommunityString = readCommunityString;
            // Must run after the version and algorithm assignments above, because GetSecurityLevel
            // reads those properties. For example, version 3 with authenticationAlgorithm 2 and
            // encryptionAlgorithm 1 gives AuthAndNoPrivEnabledSecurity, which is 2, whatever
            // securityLevel was passed.
            if (version.Equals(SnmpVersion3)) SecurityLevel = GetSecurityLevel();
            ContextEngineIdentifier = contextIdentifier;
        }

        [JsonProperty(PropertyName = "version")]
        public int Version { get; set; }

        [JsonProperty(PropertyName = "retries")]
        public int Retries { get; set; }

        [JsonProperty(PropertyName = "timeout")]
        public int TimeOut { get; set; }

        [JsonProperty(PropertyName = "port")]
        public int Port { get; set; }

        [JsonProperty(PropertyName = "securityLevel")]
        public int SecurityLevel { get; set; }

        [JsonProperty(PropertyName = "authAlgo")]
        public int AuthenticationAlgorithm { get; set; }

        [JsonProperty(PropertyName = "authPwd")]
        public string AuthenticationPassword { get; set; }

        [JsonProperty(PropertyName = "encryptAlgo")]
        public int EncryptionAlgorithm { get; set; }

        [JsonProperty(PropertyName = "encryptPwd")]
        public string EncrytionPassword { get; set; }

        [JsonProperty(PropertyName = "userName")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "writeCommunity")]
        public string WriteCommunityString { get; set; }

        [JsonProperty(PropertyName = "readCommunity")]
        public string ReadCommunityString { get; set; }

        [JsonProperty(PropertyName = "contextEngineId")]
        public string ContextEngineIdentifier { get; set; }

        /// <summary>
        /// Passes SecurityLevel along, but for version 3 the constructor recomputes it. So for
        /// version 3 the copy's level follows its algorithms, even if the source's SecurityLevel
        /// was reassigned after construction.
        /// </summary>
        public SnmpCredentials Clone()
        {
            return new SnmpCredentials(Version, Port, Retries, TimeOut, ReadCommunityString, WriteCommunityString,
                UserName, SecurityLevel, AuthenticationAlgorithm, AuthenticationPassword, EncryptionAlgorithm,
                EncrytionPassword, ContextEngineIdentifier);
        }

        private int GetSecurityLevel()
        {
            // Returns 1 for any version other than 3; the constructor calls this method only for
            // version 3.
            if (!Version.Equals(SnmpVersion3)) return NoAlgorithm;
            if (!AuthenticationAlgorithm.Equals(NoAlgorithm) && !EncryptionAlgorithm.Equals(NoAlgorithm))
                return AuthAndPrivEnabledSecurity;
            if (!AuthenticationAlgorithm.Equals(NoAlgorithm) && EncryptionAlgorithm.Equals(NoAlgorithm))
                return AuthAndNoPrivEnabledSecurity;
            if (AuthenticationAlgorithm.Equals(NoAlgorithm) && EncryptionAlgorithm.Equals(NoAlgorithm))
                return NoAuthAndNoPrivEnabledSecurity;
            // Reached when encryption is chosen without authentication, that is authentication 1
            // and encryption other than 1. That pair is mapped to 1, the same level as when
            // neither algorithm is set.
            return NoAuthAndNoPrivEnabledSecurity;
        }
    }
}
