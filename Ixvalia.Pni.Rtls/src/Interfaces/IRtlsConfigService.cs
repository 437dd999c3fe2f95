using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Siemens.Rtls.Interfaces;


namespace Ixvalia.Pni.Rtls.Interfaces
{
    /// <summary>
    /// Interface defining the RTLS service 
    /// </summary>    
    public interface IRtlsConfigService 
    {
        /// <summary>
        /// Method which initiates configuration scan for RTLS capable devices in the network.
        /// </summary>
        /// <param name="networkAddresses">list of network addresses whose network has to searched for devices</param>
        /// <param name="operationsIdentifier">Operations identifier for the process</param>
        /// <param name="processDiscoveredData">Call back function registered by the calling party to process discovered devices</param>        
        void ScanRtlsDevices(IList<UnicastIPAddressInformation> networkAddresses, string operationsIdentifier, Action<object> processDiscoveredData);

        /// <summary>
        /// API for setting the configuration to the given RTLS Device
        /// </summary>
        /// <param name="originalDevice">Original device configured</param>
        /// <param name="configurationData">configuration data</param>
        /// <param name="typeOfConfiguration">Type of configuration to be set</param>
        /// <param name="operatiosIdentifier">Operations identifier for the process</param>
        /// <param name="configurationResult">Configuration result callback - executed once the operation has completed</param>
        void SetTheConfiguration(IRtlsDevice originalDevice, object configurationData, ConfigurationType typeOfConfiguration, string operatiosIdentifier, Action<IRtlsDevice, ConfigurationType, ConfigurationResult> configurationResult);
       
        /// <summary>
        /// API for getting the configuration to the given RTLS Device
        /// </summary>
        /// <param name="originalDevice">Device for which the information has to be downloaded</param>
        /// <param name="typeOfConfiguration">Type of configuration to be fetched</param>
        /// <param name="operationsIdentifier">Operations identifier for the process</param>
        /// <param name="rtlsConfigurationResultHandler">Configration result callback - executed once the operation has completed</param>
        void GetTheConfiguration(IRtlsDevice originalDevice, ConfigurationType typeOfConfiguration, string operationsIdentifier, Action<IRtlsDevice, ConfigurationType, ConfigurationResult> rtlsConfigurationResultHandler);
    }
  }
