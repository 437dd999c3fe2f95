/*
 * Device configuration for IP address, subnet mask and router, with a fixed identifier string.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public class IpAddressConfiguration : DeviceConfiguration
    {
        #region Constant

        public const string IpConfigurationIdentifier = "IpAddressConfiguration";

        #endregion

        #region Constructor

        public IpAddressConfiguration() : base(IpConfigurationIdentifier) { }

        #endregion

        #region Public Properties

        public string IpAddress { get; set; }

        public string SubnetMask { get; set; }

        public string Router { get; set; }

        #endregion

        #region Public Methods

        /// <inheritdoc cref="DeviceConfiguration"/>
        public override void UpdateDevice(IDevice device)
        {
            // Copies the three values into the device's existing IpConfiguration object rather
            // than replacing it, leaving the configuration list untouched; the device and its
            // IpConfiguration must both be non-null.
            device.IpConfiguration.IpAddress = IpAddress;
            device.IpConfiguration.SubnetMask = SubnetMask;
            device.IpConfiguration.Router = Router;
        }

        /// <inheritdoc cref="DeviceConfiguration"/>
        public override DeviceConfiguration Clone()
        {
            // Returns a separate instance holding the same three strings; the constructor supplies
            // the identifier.
            return new IpAddressConfiguration
            {
                IpAddress = IpAddress,
                SubnetMask = SubnetMask,
                Router = Router
            };
        }

        #endregion
    }
}
