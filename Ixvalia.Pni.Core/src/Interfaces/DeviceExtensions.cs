namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Lookup helpers for device configurations.
    /// </summary>
    public static class DeviceExtensions
    {
        #region Public Methods

        /// <summary>
        /// Extension method to the IDevice.
        /// Gets the available Device Configurations of given type.
        /// If the Configuration type not available, the method returns the null value.
        /// </summary>
        public static DeviceConfiguration GetConfiguration<T>(this IDevice device) where T : DeviceConfiguration
        {
            // IP settings live in their own property rather than the list, so they are checked
            // first.
            if (typeof(T) == typeof(IpAddressConfiguration))
            {
                return device.IpConfiguration;
            }

            foreach (DeviceConfiguration deviceConfiguration in device.DeviceConfigurations)
            {
                // Exact type match only; a subclass of T is not returned.
                if (typeof(T) == deviceConfiguration.GetType())
                {
                    return deviceConfiguration;
                }
            }

            // Return null if the configuration Not available or else block not covered.
            return null;
        }
        #endregion
    }
}
