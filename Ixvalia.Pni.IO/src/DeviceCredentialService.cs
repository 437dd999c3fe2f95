/*
 * Holds one fixed pair of default SNMP and SSH credentials built once in the constructor, plus an
 * optional non-default pair that callers can set, read and clear. Updates, reads of the
 * non-default pair and Reset all go through one static lock, so they are serialized across every
 * instance of the class. The non-default getters always return an object: a credential type that
 * has not been set falls back to its default. HasNonDefaultCredentials turns true as soon as
 * either type is updated and turns false again only on Reset.
 */
namespace Ixvalia.Pni.IO
{
    /// <inheritdoc/>
    public class DeviceCredentialService : IDeviceCredentialService
    {
        #region Constructors

        /// <inheritdoc/>
        public DeviceCredentialService()
        {
            // The default SNMP set takes the SnmpCredentials defaults for version, port, retries,
            // timeout, security level and both algorithms, with literal community strings and
            // empty user, password and context values; the field is readonly, so it does not
            // change after construction.
            _DefaultDeviceSnmpCredentials = new SnmpCredentials(
                version: SnmpCredentials.DefaultVersion,
                port: SnmpCredentials.DefaultPort,
                retries: SnmpCredentials.DefaultRetries,
                timeOut: SnmpCredentials.DefaultTimeOut,
                readCommunityString: "public",
                writeCommunityString: "private",
                userName: "",
                securityLevel: SnmpCredentials.DefaultSecurityLevel,
                authenticationAlgorithm: SnmpCredentials.DefaultAuthenticationAlgorithm,
                authenticationPassword: "",
                encryptionAlgorithm: SnmpCredentials.DefaultEncryptionAlgorithm,
                encryptionPassword: "",
                contextIdentifier: "");

            // The default SSH set uses a literal user identifier and password with the
            // SshCredentials defaults for port, retry count, retry interval and timeout.
            _DefaultDeviceSshCredentials = new SshCredentials(
                userIdentifier: "admin",
                password: "admin",
                sshPort: SshCredentials.DefaultSshPort,
                retryCount: SshCredentials.DefaultRetryCount,
                retryInterval: SshCredentials.DefaultRetryInterval,
                timeout: SshCredentials.DefaultTimeout);
        }

        #endregion Constructors

        #region Public Methods

        /// <inheritdoc/>
        public bool HasNonDefaultCredentials { get; private set; }

        /// <inheritdoc/>
        public void Reset()
        {
            // Both non-default fields are cleared under the same lock the getters take, so a
            // concurrent non-default getter returns either the earlier values or the defaults.
            lock (_CredentialUpdateLock)
            {
                HasNonDefaultCredentials = false;
                _NonDefaultDeviceSnmpCredentials = null;
                _NonDefaultDeviceSshCredentials = null;
            }
        }

        /// <inheritdoc/>
        public void UpdateNonDefaultSnmpCredentials(
            int snmpVersion, string writeCommunityString, string readCommunityString, string userName,
            int authenticationAlgorithm, string authenticationPassword, int encryptionAlgorithm, string encryptionPassword)
        {
            lock (_CredentialUpdateLock)
            {
                // Only the version, community strings, user name, algorithms and passwords come
                // from the caller; the port is the default, retries is fixed at 1, timeout at
                // 3000, security level at 0 and the context identifier is empty.
                _NonDefaultDeviceSnmpCredentials = new SnmpCredentials(
                version: snmpVersion,
                port: SnmpCredentials.DefaultPort,
                retries: 1,
                timeOut: 3000,
                readCommunityString: readCommunityString,
                writeCommunityString: writeCommunityString,
                userName: userName,
                securityLevel: 0,
                authenticationAlgorithm: authenticationAlgorithm,
                authenticationPassword: authenticationPassword,
                encryptionAlgorithm: encryptionAlgorithm,
                encryptionPassword: encryptionPassword,
                contextIdentifier: "");
                // Setting only SNMP still raises the flag, while GetNonDefaultSshCredentials keeps
                // returning the default SSH set until SSH is updated too.
                HasNonDefaultCredentials = true;
            }
        }

        /// <inheritdoc/>
        public void UpdateNonDefaultSshCredentials(string userName, string Password)
        {
            lock (_CredentialUpdateLock)
            {
                // The port uses the SshCredentials default, but retry count 1, retry interval 3
                // and timeout 60 are fixed here instead of taken from the defaults.
                _NonDefaultDeviceSshCredentials = new SshCredentials(
                userIdentifier: userName,
                password: Password,
                sshPort: SshCredentials.DefaultSshPort,
                retryCount: 1,
                retryInterval: 3,
                timeout: 60);
                HasNonDefaultCredentials = true;
            }
        }

        /// <inheritdoc/>
        public SnmpCredentials GetDefaultSnmpCredentials()
        {
            // No lock is taken because the default fields are readonly and assigned once in the
            // constructor.
            return _DefaultDeviceSnmpCredentials;
        }

        /// <inheritdoc/>
        public SshCredentials GetDefaultSshCredentials()
        {
            return _DefaultDeviceSshCredentials;
        }

        /// <inheritdoc/>
        public SnmpCredentials GetNonDefaultSnmpCredentials()
        {
            lock (_CredentialUpdateLock)
            {
                // Falls back to the Default credentials as long as no Non Default credentials have been set.
                return _NonDefaultDeviceSnmpCredentials ?? _DefaultDeviceSnmpCredentials;
            }
        }

        /// <inheritdoc/>
        public SshCredentials GetNonDefaultSshCredentials()
        {
            lock (_CredentialUpdateLock)
            {
                // Falls back to the Default credentials as long as no Non Default credentials have been set.
                return _NonDefaultDeviceSshCredentials ?? _DefaultDeviceSshCredentials;
            }
        }

        #endregion Public Methods

        #region Private Methods/Variables

        private readonly SnmpCredentials _DefaultDeviceSnmpCredentials;
        private readonly SshCredentials _DefaultDeviceSshCredentials;
        private SnmpCredentials _NonDefaultDeviceSnmpCredentials;
        private SshCredentials _NonDefaultDeviceSshCredentials;

        /// <summary>
        /// Static, so all instances share one lock even though each instance has its own credential
        /// fields.
        /// </summary>
        private static readonly object _CredentialUpdateLock = new();

        #endregion Private Methods/Variables
    }
}
