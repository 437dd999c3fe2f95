namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Holds the default and non-default SNMP and SSH credentials used to reach devices.
    /// </summary>
    public interface IDeviceCredentialService
    {
        /// <summary>
        /// Gets a value indicating whether to have non default credentials.
        /// </summary>
        bool HasNonDefaultCredentials { get; }

        /// <summary>
        /// Updates non default snmp credentials
        /// </summary>
        /// <param name="snmpVersion"></param>
        /// <param name="writeCommunityString"></param>
        /// <param name="readCommunityString"></param>
        /// <param name="userName"></param>
        /// <param name="authenticationAlgorithm"></param>
        /// <param name="authenticationPassword"></param>
        /// <param name="encryptionAlgorithm"></param>
        /// <param name="encryptionPassword"></param>
        void UpdateNonDefaultSnmpCredentials(int snmpVersion, string writeCommunityString, string readCommunityString,
            string userName, int authenticationAlgorithm, string authenticationPassword, int encryptionAlgorithm,
            string encryptionPassword);

        /// <summary>
        /// Updates the non default ssh credentials.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="Password">The password.</param>
        void UpdateNonDefaultSshCredentials(string userName, string Password);

        /// <summary>
        /// Gets the default snmp credentials.
        /// </summary>
        /// <returns> The snmp credentials.</returns>
        SnmpCredentials GetDefaultSnmpCredentials();

        /// <summary>
        /// Gets the default ssh credentials.
        /// </summary>
        /// <returns>The ssh credentials</returns>
        SshCredentials GetDefaultSshCredentials();

        /// <summary>
        /// Gets the non default snmp credentials.
        /// </summary>
        /// <returns>The snmp credentials.</returns>
        SnmpCredentials GetNonDefaultSnmpCredentials();

        /// <summary>
        /// Gets the non default ssh credentials.
        /// </summary>
        /// <returns>The ssh credentials</returns>
        SshCredentials GetNonDefaultSshCredentials();
    }
}
