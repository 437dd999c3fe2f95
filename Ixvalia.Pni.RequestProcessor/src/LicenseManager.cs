/*
 * License checks that report Success for the application and for any key, including null, without
 * inspecting it.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.RequestProcessor
{
    public class LicenseManager : ILicenseManager
    {
        public AuthorizationStatus CheckApplcationLicense()
        {
            return AuthorizationStatus.Success;
        }

        public AuthorizationStatus CheckValidity(string key)
        {
            return AuthorizationStatus.Success;
        }
    }
}
