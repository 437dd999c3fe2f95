using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     This interface provides method to check if the client has a valid Pni client to communicate
    ///     with the server
    /// </summary>
    public interface ILicenseManager
    {
        /// <summary>
        ///     This method retrives the authorization satus of the user
        /// </summary>
        AuthorizationStatus CheckValidity(string key);

        /// <summary>
        ///     This method retrives the Application license status,
        ///     the application license status is used Gatekeeper to check before allowing the client
        ///     to communication with the server
        /// </summary>
        AuthorizationStatus CheckApplcationLicense();
    }
}
