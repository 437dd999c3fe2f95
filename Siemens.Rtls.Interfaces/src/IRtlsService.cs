using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Siemens.Rtls.Interfaces
{
    /// <summary>
    /// Represents the contracts for an rtls device
    /// </summary>
    public interface IRtlsService
    {
        /// <summary>
        /// Discovers the devices
        /// </summary>
        /// <param name="networkAddresses">The network addresses</param>
        /// <param name="operationsIdentifier">The identifier of the operation</param>
        /// <param name="processDiscoverdDevice">Processes a discovered device</param>
        void DiscoverDevices(IList<UnicastIPAddressInformation> networkAddresses, string operationsIdentifier, Action<object> processDiscoverdDevice);

        /// <summary>
        /// Sets the configuration for an rtls device
        /// </summary>
        /// <param name="device">The device to be configured</param>
        /// <param name="configData">The configuration data</param>
        /// <param name="typeOfConfiguration">Type of configuration</param>
        /// <param name="operationsIdentifier">The identifier of the operation</param>
        /// <param name="configurationResult">Provides the result of configuration</param>
        void SetTheConfiguration(IRtlsDevice device, object configData, ConfigurationType typeOfConfiguration, string operationsIdentifier, Action<IRtlsDevice, ConfigurationType, ConfigurationResult> configurationResult);

        /// <summary>
        /// Gets the configuration of the device
        /// </summary>
        /// <param name="device">The device</param>
        /// <param name="typeOfConfiguration">Type of configuration</param>
        /// <param name="operationsIdentifier">The identifier of the operation</param>
        /// <param name="configurationResult">Provides the result of configuration</param>
        void GetTheConfiguration(IRtlsDevice device, ConfigurationType typeOfConfiguration, string operationsIdentifier, Action<IRtlsDevice, ConfigurationType, ConfigurationResult> configurationResult);
    }
}
