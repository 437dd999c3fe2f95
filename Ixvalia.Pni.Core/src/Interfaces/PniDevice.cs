/*
 * Concrete device with fixed identity strings, a settable operating system, family and scenario,
 * one IP configuration object and a list of further configurations. Clone builds a new device
 * whose IP configuration and each listed configuration are copied through their own Clone methods,
 * so changes to the copy do not reach the original's configuration objects.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.Core.Interfaces
{
    public class PniDevice : IDevice
    {
        #region Constructor

        public PniDevice(string macAddress, DeviceOperatingSystem operatingSystem,
            IpAddressConfiguration ipConfiguration = null, DeviceFamily family = DeviceFamily.Any,
            string deviceType = "", string deviceId = "", string vendorId = "", string mlfb = "",
            string serialNumber = "")
        {
            MacAddress = macAddress;
            DeviceType = deviceType;
            DeviceId = deviceId;
            VendorId = vendorId;
            MLFB = mlfb;
            SerialNumber = serialNumber;
            OperatingSystem = operatingSystem;
            // Always holds an object, so IpAddressConfiguration.UpdateDevice and GetConfiguration
            // can use it without a null check; the list below starts empty.
            IpConfiguration = ipConfiguration ?? new IpAddressConfiguration();
            DeviceConfigurations = new List<DeviceConfiguration>();
            Family = family;
        }

        #endregion
        #region Public Properties

        public string Scenario { get; set; }

        public string MacAddress { get; }

        public string DeviceType { get; }

        public string DeviceId { get; }

        public string VendorId { get; }

        public string MLFB { get; }

        public string SerialNumber { get; }

        public DeviceOperatingSystem OperatingSystem { get; set; }

        public DeviceFamily Family { get; set; }

        public IpAddressConfiguration IpConfiguration { get; }

        public IList<DeviceConfiguration> DeviceConfigurations { get; }

        #endregion

        #region Public Methods

        public IDevice Clone()
        {
            var deviceClone = new PniDevice(
                MacAddress,
                OperatingSystem,
                IpConfiguration.Clone() as IpAddressConfiguration,
                Family,
                DeviceType,
                DeviceId,
                VendorId,
                MLFB,
                SerialNumber);

            foreach (DeviceConfiguration deviceConfiguration in DeviceConfigurations)
            {
                // Each entry is cloned rather than shared, and the original order is kept.
                deviceClone.DeviceConfigurations.Add(deviceConfiguration.Clone());
            }

            return deviceClone;
        }

        #endregion
    }
}
