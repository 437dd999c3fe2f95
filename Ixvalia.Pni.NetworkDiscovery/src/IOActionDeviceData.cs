using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.IO.Common;
using Ixvalia.Pni.Core.Interfaces.Enums;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// This class is model for device data.
    /// </summary>
    public class IOActionDeviceData
    {

        #region Public Properties
        /// <summary>
        /// holds the scan results operation.
        /// </summary>
          ///<value> this property is to hold the scan result operation. </value>
        public string OperationsIdentifier { get; set; }

        /// <summary>
        /// tell whether teh ip address was dependent.
        /// </summary>
        ///<value> this property is to hold whether the ip address was dependent. </value>
        public bool IpAddressDependent { get; set; }

        /// <summary>
        /// holds the device scan data for the current device.
        /// </summary>
        ///<value> this property is to hold the device scan data. </value>
        public DeviceScanData CurrentDeviceData { get; set; }

        /// <summary>
        /// tells the operation on the device.
        /// </summary>
        ///<value> this property is to hold operationl on device. </value>
        public Operations OperationsOnDevice { get; set; }

        /// <summary>
        /// holds the configuration data for the current device.
        /// </summary>
        ///<value> this property is to hold the pni configuration data. </value>
        public PniConfigurationData ConfigurationData { get; set; }
        #endregion
    }
}
