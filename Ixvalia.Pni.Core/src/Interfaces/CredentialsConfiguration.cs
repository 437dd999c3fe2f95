/*
 * Device configuration that holds a user name, password and role, tagged with a fixed identifier
 * string passed to the base class.
 */
using System.Linq;

namespace Ixvalia.Pni.Core.Interfaces
{
    public class CredentialsConfiguration : DeviceConfiguration
    {
        #region Public Fields

        public const string ConfigurationIdeintifier = "DeviceCredentialsConfiguration";

        #endregion

        #region Constructor

        public CredentialsConfiguration() : base(ConfigurationIdeintifier) { }

        #endregion

        #region PublicProperties

        public string UserName { get; set; }

        public string UserPassword { get; set; }

        public string UserRole { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces the device's entry that has the same identifier with this instance: the first
        /// match is removed, then this object itself, not a copy, is appended. If the device or its
        /// configuration list is null, both steps do nothing.
        /// </summary>
        public override void UpdateDevice(IDevice device)
        {
            var configuration = device?.DeviceConfigurations?.FirstOrDefault(x => x.Identifier.Equals(Identifier));

            if (configuration != null)
            {
                device.DeviceConfigurations.Remove(configuration);
            }

            device?.DeviceConfigurations?.Add(this);
        }

        public override DeviceConfiguration Clone()
        {
            return new CredentialsConfiguration
            {
                UserName = UserName,
                UserPassword = UserPassword,
                UserRole = UserRole
            };
        }

        #endregion
    }
}
