using System;

namespace Siemens.Rtls.Interfaces
{
    /// <summary>
    /// Represents the configuration device
    /// </summary>
    public interface IConfigureRtlsDevice
    {
        /// <summary>
        /// Sets the configuration
        /// </summary>
        /// <param name="device">The device to be configured</param>
        /// <param name="configData">The data to be configured</param>
        /// <param name="typeOfConfiguration">The type of configuration</param>
        /// <param name="operationsIdentifier">The identifier of the operation</param>
        void SetTheConfiguration(IRtlsDevice device, object configData, ConfigurationType typeOfConfiguration, string operationsIdentifier);

        /// <summary>
        /// Gets the configuration
        /// </summary>
        /// <param name="device">The device to be read</param>
        /// <param name="typeOfConfiguration">Type of configuration to be read</param>
        /// <param name="operationsIdentifier">The identifier of the operation</param>
        void GetTheConfiguration(IRtlsDevice device, ConfigurationType typeOfConfiguration, string operationsIdentifier);
    }
}
