/*
 * Handles user accounts stored in the app store: login, password change, language preference and
 * profile updates. In both Login and ChangePassword, the entered password is hashed with the
 * user's stored salt through PersisenceUtils.CalculateHash and compared with the stored hash. A
 * new password is hashed with the same salt before it is stored. Each method finds the User by
 * name, changes its fields, and then calls Update followed by SaveChanges. Results come back as
 * ActionStatus values, as a bool, or as a PniUser built by GetUserData.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Ixvalia.Pni.Core.Entities;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Utilities;

namespace Ixvalia.Pni.BL.Services
{
    public class UserManagementService : IUserManagement
    {
        public UserManagementService(IAppPersistence persistence, ILoggerService logger)
        {
            _persistence = persistence;
            _Log = logger?.EventLogger.ForClass<UserManagementService>().ForScenario(LogScenario.UserMgmt)
                .ForSession(string.Empty);
        }

        /// <summary>
        /// A User named updatePasswordData.UserName must exist, because its Salt and Hash are read
        /// without a null check.
        /// </summary>
        public PniStatus ChangePassword(ChangePasswordActionData updatePasswordData)
        {
            //Check User and Fetch User Data
            var user = _persistence.Find<User>(x => updatePasswordData.UserName.Equals(x.Name));

            _Log?.InfoEvent(LogScenarioEvent.UserPasswordChange, "{User}", updatePasswordData.UserName);

            //Check Old password
            var oldPasswordHash = PersisenceUtils.CalculateHash(updatePasswordData.Password, user.Salt);
            // The old password is verified first, so a wrong old password is reported even when
            // the new password equals the old one.
            if (!user.Hash.Equals(oldPasswordHash))
            {
                _Log?.WarningEvent(LogScenarioEvent.UserPasswordChangeFailed, "for {User}. Unable to change password",
                    updatePasswordData.UserName);
                return ActionStatus.ChangedPasswordOldPasswordInvalid;
            }

            //Update New Password and Hash
            return UpdateNewPassword(user, updatePasswordData.NewPassword);
        }

        /// <summary>
        /// pniUser is always assigned, and it is null exactly when LoginFailed is returned. After a
        /// hash match, GetUserData looks the user up a second time to build the model that is
        /// returned.
        /// </summary>
        public PniStatus Login(LoginActionData loginActionData, ref PniUser pniUser)
        {
            //Get Login Response and Assign to User Data
            var user = _persistence.Find<User>(x => x.Name.Equals(loginActionData.UserName));
            // An unknown name and a wrong password both leave pniUser null and produce the same
            // status.
            pniUser = user != null && user.Hash.Equals(PersisenceUtils.CalculateHash(loginActionData.Password, user.Salt))
                ? GetUserData(loginActionData.UserName)
                : null;

            if (pniUser == null)
            {
                _Log?.ErrorEvent(LogScenarioEvent.UserLoginFailed, "for {User}", loginActionData.UserName);
                return ActionStatus.LoginFailed;
            }

            _Log?.InfoEvent(LogScenarioEvent.UserLogin, "for {User}", loginActionData.UserName);
            return ActionStatus.LoginSuccess;
        }

        /// <summary>
        /// Returns null when no user matches. Otherwise it copies the profile fields and casts the
        /// stored int column setting back to DeviceListColumn.
        /// </summary>
        public PniUser GetUserData(string userName)
        {
            var user = _persistence.Find<User>(x => x.Name.Equals(userName));

            if (user != null)
            {
                var userData = new PniUser
                {
                    UserName = user.Name,
                    IsFirstLogin = user.IsFirstLogin,
                    AgreedOssLicence = user.AgreedOssLicence,
                    AgreedSecurityGuidelines = user.AgreedSecurityGuidelines,
                    IsAppSettingsAvailable = user.IsAppSettingsAvailable,
                    UserDeviceListColumn = (Core.Interfaces.Enums.DeviceListColumn) user.UserDeviceListColumn,
                    UserFavouriteMenus = user.UserFavouriteMenus
                };

                // When LanguageLCID is null, LanguageLcid keeps the model's default value.
                if (user.LanguageLCID != null)
                {
                    userData.LanguageLcid = user.LanguageLCID.Value;
                }

                _Log?.DebugEvent(LogScenarioEvent.AppSettingsManagement, "User data retrieved for {User}", userName);
                return userData;
            }

            return null;
        }

        /// <summary>
        /// The user must exist, because LanguageLCID is set directly on the lookup result. Only a
        /// DbUpdateException is turned into ChangedLanguageError.
        /// </summary>
        public PniStatus ChangeUserLanguage(string userName, int languageCode)
        {
            var user = _persistence.Find<User>(x => userName.Equals(x.Name));
            try
            {
                user.LanguageLCID = languageCode;
                _persistence.Update(user);
                _persistence.SaveChanges();
                _Log?.InfoEvent(LogScenarioEvent.UserLanguage, "for {User} with {Language}", userName, languageCode);
            }
            catch (DbUpdateException e)
            {
                _Log?.ErrorEvent(LogScenarioEvent.UserDataClose, "for {User} with {Language} with exception : {Exception}",
                    userName, languageCode, e);

                return ActionStatus.ChangedLanguageError;
            }


            return ActionStatus.ChangedLanguageSuccess;
        }

        /// <summary>
        /// languageCode is 0 when no language is stored, and the status is success either way, so a
        /// caller cannot use the status to tell an unset language from code 0.
        /// </summary>
        public PniStatus GetUserLanguage(string userName, out int languageCode)
        {
            languageCode = 0;
            var user = _persistence.Find<User>(x => userName.Equals(x.Name));
            if (user.LanguageLCID != null)
            {
                languageCode = user.LanguageLCID.Value;
            }

            _Log?.InfoEvent(LogScenarioEvent.UserLanguageFetch, "for {User} with {Language}", userName, languageCode);
            return ActionStatus.GetUserLanguageSuccess;
        }

        /// <summary>
        /// Every profile field is overwritten, so the caller must send a complete PniUser, for
        /// example one taken from GetUserData and then edited. The method returns false for an
        /// unknown user. A DbUpdateException is logged and rethrown rather than reported as false,
        /// and the hash and salt are left untouched.
        /// </summary>
        public bool UpdateUser(PniUser userData)
        {
            var user = _persistence.Find<User>(x => x.Name.Equals(userData.UserName));
            if (user != null)
            {
                user.AgreedOssLicence = userData.AgreedOssLicence;
                user.AgreedSecurityGuidelines = userData.AgreedSecurityGuidelines;
                user.IsAppSettingsAvailable = userData.IsAppSettingsAvailable;
                user.IsFirstLogin = userData.IsFirstLogin;
                user.LanguageLCID = userData.LanguageLcid;
                // The enum is stored as its numeric value, which GetUserData casts back to
                // DeviceListColumn.
                user.UserDeviceListColumn = Convert.ToInt32(userData.UserDeviceListColumn);
                user.UserFavouriteMenus = userData.UserFavouriteMenus;
                try
                {
                    _persistence.Update(user);
                    _persistence.SaveChanges();
                    _Log?.InfoEvent(LogScenarioEvent.UserDataUpdateSuccess, "for {User}", userData.UserName);
                    return true;
                }
                catch (DbUpdateException e1)
                {
                    _Log?.InfoEvent(LogScenarioEvent.UserDataUpdateFailed, "for {User} with exception: {Exception}",
                        userData.UserName, e1);
                    throw;
                }
            }

            return false;
        }

        /// <summary>
        /// The existing salt is reused and only the hash changes. Entering the current password as
        /// the new one gives an identical hash, so the method returns ChangedPasswordSameAsOld and
        /// nothing is saved.
        /// </summary>
        private PniStatus UpdateNewPassword(User user, string newPassword)
        {
            var newPasswordHash = PersisenceUtils.CalculateHash(newPassword, user.Salt);

            if (user.Hash.Equals(newPasswordHash))
            {
                _Log?.WarningEvent(LogScenarioEvent.UserPasswordSameAsOld, "for {User}", user.Name);
                return ActionStatus.ChangedPasswordSameAsOld;
            }

            user.Hash = newPasswordHash;
            // A successful change clears IsFirstLogin, so the first-login state ends with the
            // first password change.
            user.IsFirstLogin = false;

            try
            {
                _persistence.Update(user);
                _persistence.SaveChanges();
                _Log?.InfoEvent(LogScenarioEvent.UserPassword, "for {User}", user.Name);
            }
            catch (DbUpdateException e)
            {
                _Log?.ErrorEvent(LogScenarioEvent.UserPasswordCloseFailed, "for {User} with exception : {Exception}",
                    user.Name, e);
                // Unlike a failed language change, a failed save here is rethrown rather than
                // turned into a status. By this point the in-memory user already holds the new
                // hash.
                throw;
            }


            return ActionStatus.ChangedPasswordSuccess;
        }

        private readonly IAppPersistence _persistence;
        private EventLogger _Log;
    }
}
