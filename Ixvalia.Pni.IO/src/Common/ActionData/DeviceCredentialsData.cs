/*
 * Converts a user name, password and role to and from a list of named action parameters, so the
 * credentials can travel as generic name/value pairs and be rebuilt from them. GetActionParameters
 * writes one entry per value under the name constants, and LoadActionParameters reads entries back
 * by matching those same names. OldPassword is not carried in either direction.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.IO.Common.ActionData
{
    public class DeviceCredentialsData:IIOActionData
    {
        /// <summary>
        /// These three names are the keys shared by both directions; renaming one means lists built
        /// with the old text no longer load into that property.
        /// </summary>
        public const string UserNameParameterName = "User name";

        public const string PasswordParameterName = "Password";

        public const string RoleParameterName = "Role";

        /// <summary>
        /// Gets or sets user name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets PassWord.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets OldPassword.
        /// </summary>
        public string OldPassword { get; set; }

        /// <summary>
        /// Gets or sets user Role.
        /// </summary>
        public string Role { get; set; }

        /// <summary>
        /// Gets the action parameters.
        /// </summary>
        /// <returns>The action parameters.</returns>
        public IList<ActionParameterData> GetActionParameters()
        {
            // Always returns exactly three entries in user name, password, role order, even when
            // every value is empty.
            return new List<ActionParameterData>
            {
                GetActionParameter(UserNameParameterName,UserName),
                GetActionParameter(PasswordParameterName,Password),
                GetActionParameter(RoleParameterName,Role),
            };
        }

        private ActionParameterData GetActionParameter(string parameterName, string parameterValue)
        {
            // Null becomes the empty string, so no entry carries a null Value; for example, a null
            // Role yields an entry whose Value is "".
            if (string.IsNullOrEmpty(parameterValue))
            {
                parameterValue = string.Empty;
            }

            return new ActionParameterData
            {
                Name = parameterName,
                Value = parameterValue,
            };
        }

        /// <summary>
        /// Loads the action parameters.
        /// </summary>
        /// <param name="actionParameters">The action parameters.</param>
        public void LoadActionParameters(IList<ActionParameterData> actionParameters)
        {
            // Entries with unknown names are ignored, a repeated name lets the last entry win, and
            // properties with no matching entry keep their current values.
            foreach (var actionParameter in actionParameters)
            {
                // Matching is exact, case-sensitive string comparison against the constants.
                switch (actionParameter.Name)
                {
                    case UserNameParameterName:
                        UserName = actionParameter.Value;
                        break;
                    case PasswordParameterName:
                        Password = actionParameter.Value;
                        break;
                    case RoleParameterName:
                        Role = actionParameter.Value;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
