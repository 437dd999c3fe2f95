/*
 * Holds SSH connection and retry settings serialized under fixed JSON keys. Unlike
 * SnmpCredentials, the constructor stores every argument as given, so a null or empty user name or
 * password is kept instead of being replaced by the defaults.
 */
using Newtonsoft.Json;

namespace Ixvalia.Pni.IO
{
    public class SshCredentials
    {
        public const string DefaultUserIdentifier = "admin";
        public const string DefaultPassword = "admin";
        public const int DefaultSshPort = 22;
        public const int DefaultRetryCount = 1;
        public const int DefaultRetryInterval = 3;
        public const int DefaultTimeout = 60;

        public SshCredentials(string userIdentifier = DefaultUserIdentifier, string password = DefaultPassword,
            int sshPort = DefaultSshPort, int retryCount = DefaultRetryCount, int retryInterval = DefaultRetryInterval,
            int timeout = DefaultTimeout)
        {
            RetryCount = retryCount;
            RetryInterval = retryInterval;
            SshPort = sshPort;
            UserIdentifier = userIdentifier;
            Password = password;
            TimeOut = timeout;
        }

        [JsonProperty(PropertyName = "sshTimeout")]
        public int TimeOut { get; set; }

        [JsonProperty(PropertyName = "retryCount")]
        public int RetryCount { get; set; }

        [JsonProperty(PropertyName = "retryInterval")]
        public int RetryInterval { get; set; }

        [JsonProperty(PropertyName = "sshPort")]
        public int SshPort { get; set; }

        [JsonProperty(PropertyName = "userId")]
        public string UserIdentifier { get; set; }

        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }

        /// <summary>
        /// Builds a new instance through the constructor with all six values; the string fields
        /// refer to immutable strings, so the copy can be changed independently of the source.
        /// </summary>
        public SshCredentials Clone()
        {
            return new SshCredentials(UserIdentifier, Password, SshPort, RetryCount, RetryInterval, TimeOut);
        }
    }
}
