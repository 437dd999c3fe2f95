using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.Core.Interfaces.Services
{
    /// <summary>
    /// Represents a user management service
    /// </summary>
    public interface IUserManagement
    {
        /// <summary>
        /// Logs in the user using the loginActionDara as the credentials 
        /// </summary>
        /// <param name="loginActionData"></param>
        /// <returns></returns>
        PniStatus Login(LoginActionData loginActionData, ref PniUser pniUser);
        /// <summary>
        /// Gets the user Data 
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        PniUser GetUserData(string userName);
        /// <summary>
        /// Changes the password 
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        PniStatus ChangePassword(ChangePasswordActionData user);
        /// <summary>
        /// Sets the user language for
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="languageCode"></param>
        PniStatus ChangeUserLanguage(string userName, int languageCode);
        /// <summary>
        /// Gets the user language for
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="languageCode"></param>
        PniStatus GetUserLanguage(string userName, out int languageCode);
        /// <summary>
        /// Updates the User record
        /// </summary>
        /// <param name="userData"></param>
        bool UpdateUser(PniUser userData);
    }
}
