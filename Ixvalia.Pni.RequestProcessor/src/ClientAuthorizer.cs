/*
 * Decides whether a client request may run. The request key goes to the injected license manager
 * first, and only a Success status moves on to the role check, whose result is then returned.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.RequestProcessor
{
    public class ClientAuthorizer : IClientAuthorizer
    {
        #region Constructor
        public ClientAuthorizer(ILicenseManager licenseManager)
        {
            _LicenseManager = licenseManager;
        }
        #endregion

        #region Public Methods
        public AuthorizationStatus IsAuthorized(PniUser userData, RequestTransferObject request)
        {
            // A null request passes a null key here instead of throwing.
            var status = _LicenseManager.CheckValidity(request?.Key);
            if (status.Equals(AuthorizationStatus.Success))
            {
                return CheckForRoleAuthorization(userData, request);
            }

            return status;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns Success for any user and request, so once the license check passes, IsAuthorized
        /// returns Success.
        /// </summary>
        private AuthorizationStatus CheckForRoleAuthorization(PniUser userData, RequestTransferObject request)
        {
            return AuthorizationStatus.Success;
        }

        #endregion

        #region Members

        private readonly ILicenseManager _LicenseManager;

        #endregion
    }
}
