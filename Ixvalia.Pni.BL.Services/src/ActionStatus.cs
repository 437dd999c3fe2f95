/*
 * Builds the PniStatus values that the services in this library return to report the outcome of an
 * action. Each read-only property calls GetStatus with a fixed code string, an English description
 * and a severity. Because GetStatus creates a new object on every call, each property read yields
 * a fresh PniStatus holding exactly one message. One caller can therefore add messages to or
 * change its status without affecting the status another caller received. The code strings differ
 * from property to property and are the part a caller can compare on. The descriptions are
 * readable text.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.Services
{
    public static class ActionStatus
    {
        public static PniStatus LoginSuccess
        {
            get
            {
                return GetStatus("Login-Success", "Login successful", Status.Success);
            }
        }

        /// <summary>
        /// UserManagementService.Login returns this both for an unknown user name and for a wrong
        /// password, although the text mentions only the password.
        /// </summary>
        public static PniStatus LoginFailed
        {
            get
            {
                return GetStatus("Login-Error", "Login Failed. Invalid Password.", Status.Error);
            }
        }

        /// <summary>
        /// UserManagementService returns this when the new password, hashed with the user's
        /// existing salt, gives the same hash as the one already stored.
        /// </summary>
        public static PniStatus ChangedPasswordSameAsOld
        {
            get
            {
                return GetStatus("Change-Password-SameAsOld-Error",
                    "Change password Failed. New password is same as the old one.", Status.Error);
            }
        }

        public static PniStatus ChangedPasswordSuccess
        {
            get
            {
                return GetStatus("Change-Password-Success", "Password changed successfully", Status.Success);
            }
        }

        public static PniStatus ChangedPasswordOldPasswordInvalid
        {
            get
            {
                return GetStatus("Change-Password-OldPassword-Invalid",
                    "Change password Failed. The entered old password does not match.", Status.Error);
            }
        }

        public static PniStatus ChangedLanguageSuccess
        {
            get
            {
                return GetStatus("Change-Language-Success", "Language changed successfully", Status.Success);
            }
        }

        public static PniStatus ChangedLanguageError
        {
            get
            {
                return GetStatus("Change-Language-Error", "Language change failed.", Status.Error);
            }
        }

        public static PniStatus GetUserLanguageSuccess
        {
            get
            {
                return GetStatus("Get-Language-Success", "User language fetched successfully", Status.Success);
            }
        }

        public static PniStatus GetSystemLanguageSuccess
        {
            get
            {
                return GetStatus("Get-System-Language-Success", "System language fetched successfully",
                    Status.Success);
            }
        }


        public static PniStatus AppSettingsSaveSuccess
        {
            get
            {
                return GetStatus("Appsetting-Change-Success", "App settings update successful", Status.Success);
            }
        }

        public static PniStatus AppSettingsSaveError
        {
            get
            {
                return GetStatus("AppSetting-Save-Error", "Could not save App settings due to internal error",
                    Status.Error);
            }
        }

        /// <summary>
        /// Unlike the other failure statuses, this one carries Status.Exception as its type, so a
        /// check that looks only for Status.Error will not match it.
        /// </summary>
        public static PniStatus NoExistingAppSettingsToGet
        {
            get
            {
                return GetStatus("Appsetting-NotExist-Error", "No Existing App settings available!",
                    Status.Exception);
            }
        }

        public static PniStatus GetAppSettingsSuccess
        {
            get
            {
                return GetStatus("Appsetting-Request-Success", "Get App Setting request is Successful",
                    Status.Success);
            }
        }

        public static PniStatus PingSuccesful
        {
            get
            {
                return GetStatus("Ping-Device-Success", "Ping device is Successful",
                    Status.Success);
            }
        }

        public static PniStatus PingFailed
        {
            get
            {
                return GetStatus("Ping-Device-Failed", "Ping device is Unsuccessful",
                    Status.Error);
            }
        }

        public static PniStatus StationNameEncodingSuccesful
        {
            get
            {
                return GetStatus("Station-Name-Encoding-Success", "Station name encoding is Successful",
                    Status.Success);
            }
        }

        public static PniStatus StationNameEncodingFailed
        {
            get
            {
                return GetStatus("Station-Name-Encoding-Failed", "Station name encoding failed",
                    Status.Error);
            }
        }

        /// <summary>
        /// Wraps a single message in a new PniStatus, with the arguments in the order code,
        /// description, type. For example, GetStatus("Ping-Device-Failed", "Ping device is
        /// Unsuccessful", Status.Error) yields a status whose Messages holds that one entry.
        /// Because the method is public, other code can build statuses with codes not listed above.
        /// </summary>
        public static PniStatus GetStatus(string statusCode, string statusMesage, Status statusType)
        {
            var status = new PniStatus();
            var message = new PniStatus.Message
            {
                Type = statusType,
                Code = statusCode,
                Description = statusMesage
            };

            status.Messages.Add(message);

            return status;
        }
    }
}
