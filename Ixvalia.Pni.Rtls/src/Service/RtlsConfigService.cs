using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Siemens.Rtls.Interfaces;
using Siemens.Rtls.Services;
using Ixvalia.Pni.Rtls.Interfaces;

namespace Ixvalia.Pni.Rtls.Service
{
    /// <summary>
    /// RTLS service implementation
    /// </summary>
    public class RtlsConfigService : IRtlsConfigService
    {
        #region Private Members

        /// <summary>
        /// Created by each scan; a Set or Get before any scan runs a scan of no networks first.
        /// </summary>
        private IRtlsService _RtlsService;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public RtlsConfigService()
        {
        
        }
     
        #endregion Constructor

        #region Public methods
        
        /// <summary>
        /// Sets the configurartion for the given RTLS Device
        /// </summary> 
        public void SetTheConfiguration(IRtlsDevice device, object configData, ConfigurationType typeOfConfiguration, string operationsIdentifier, Action<IRtlsDevice, ConfigurationType, ConfigurationResult> configurationResult)
        {           
            // Uses the service created by the most recent ScanRtlsDevices call; before any scan,
            // a scan of no networks sets up the service the configuration needs.
            if (_RtlsService == null)
                ScanRtlsDevices(new List<UnicastIPAddressInformation>(), operationsIdentifier, discovered => { });
            _RtlsService.SetTheConfiguration(device, configData, typeOfConfiguration, operationsIdentifier, configurationResult);
        }

        /// <summary>
        /// Gets the configuraton of the given device from the device
        /// </summary>         
        public void GetTheConfiguration(IRtlsDevice rtlsDevice, ConfigurationType typeOfConfiguration, string operationsIdentifier, Action<IRtlsDevice, ConfigurationType, ConfigurationResult> rtlsConfigurationResultHandler)
        {
             // Obtains the service the same way as SetTheConfiguration; the
             // result comes back through the handler.
             if (_RtlsService == null)
                 ScanRtlsDevices(new List<UnicastIPAddressInformation>(), operationsIdentifier, discovered => { });
             _RtlsService.GetTheConfiguration(rtlsDevice, typeOfConfiguration, operationsIdentifier, rtlsConfigurationResultHandler);
        }

        /// <summary>
        /// Scans the networks of the given addresses for RTLS capable devices
        /// </summary>         
        public void ScanRtlsDevices(IList<UnicastIPAddressInformation> networkAddresses, string operationsIdentifier, Action<object> processDiscoveredData)
        {
            // Each scan replaces the service instance, so every later Set or Get call goes through
            // the service created by the most recent scan.
            _RtlsService = new RtlsService();

            _RtlsService.DiscoverDevices(networkAddresses, operationsIdentifier, processDiscoveredData);        
        }
        #endregion Public methods
    }
}
