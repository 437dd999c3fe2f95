/*
 * Stores the non-default SNMP and SSH credentials that the client sends. Handle converts the
 * payload into device credentials once and passes the same object to two private steps, SNMP first
 * and SSH second. Each step calls the credential service and then logs completion. No reply is
 * sent to the client, and if the SNMP update throws, the SSH update does not run.
 */
using MediatR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class SaveNonDefaultSettingsHandler : RequestHandler<SaveNonDefaultSettingsRequest>
    {
        private readonly IDeviceCredentialService _CredentialService;
        private EventLogger _Log;

        public SaveNonDefaultSettingsHandler(IDeviceCredentialService deviceCredentialService, ILoggerService loggerService)
        {
            _CredentialService = deviceCredentialService;
            _Log = loggerService?.EventLogger?.ForClass<SaveNonDefaultSettingsHandler>()
                .ForScenario(LogScenario.Browser)
                .ForSession(string.Empty);
        }

        /// <summary>
        /// Saves the non default SNMP and SSH credentials provided with the client request.
        /// </summary>
        /// <param name="request"> the client request</param> 
        protected override void Handle(SaveNonDefaultSettingsRequest request)
        {
            var nonDefaultSettingsData = request.Data.ToModel<PniDeviceCredentials>();
            UpdateNonDefaultSnmpCredentials(nonDefaultSettingsData);
            UpdateNonDefaultSshCredentials(nonDefaultSettingsData);
         }

        /// <summary>
        /// update the non default snmp fields
        /// </summary>
        private void UpdateNonDefaultSnmpCredentials(PniDeviceCredentials nonDefaultSettingsData)
        {
            // The SNMP version and the two SNMPv3 password types are passed as their integer
            // values, so the service depends on the enums' numbers, not their names. The
            // read-write community string is passed before the read community string.
            _CredentialService.UpdateNonDefaultSnmpCredentials((int) nonDefaultSettingsData.SNMPVersion,
                nonDefaultSettingsData.ReadwriteCommunityString,
                nonDefaultSettingsData.ReadCommunityString,
                nonDefaultSettingsData.SNMPV3UserName,
                (int)nonDefaultSettingsData.SNMPV3AuthenticationPasswordType,
                nonDefaultSettingsData.SNMPV3AuthenticationPassword,
                (int)nonDefaultSettingsData.SNMPV3EncryptionPasswordType,
                nonDefaultSettingsData.SNMPV3EncryptionPassword);
            // The log entry records only the completion event, with no credential values.
            _Log?
                .InfoEvent(LogScenarioEvent.UpdatingNonDefaultSnmpCredentialsComplete, "");
        }

        /// <summary>
        /// update the non default ssh fields
        /// </summary>
        private void UpdateNonDefaultSshCredentials(PniDeviceCredentials nonDefaultSettingsData)
        {
            // Only the UserName and Password fields of the same credentials object are used for
            // SSH.
            _CredentialService.UpdateNonDefaultSshCredentials(nonDefaultSettingsData.UserName, nonDefaultSettingsData.Password);
            _Log?
                .InfoEvent(LogScenarioEvent.UpdatingNonDefaultSshCredentialsComplete, "");
        }
    }
}
