/*
 * Progress report model for a configuration operation on one device. The constructor starts the
 * address and type strings empty and progress at zero, and DevicePhysicalAddressDisplay formats
 * the stored MAC for display.
 */
using Ixvalia.Pni.Core.Model;
using System;

namespace Ixvalia.Pni.Core.Interfaces
{
    public class DeviceConfigurationStatus : BaseModel
    {
        #region 'Constructor'        

        public DeviceConfigurationStatus()
        {
            ConfigurationType = string.Empty;
            DevicePhysicalAddress = string.Empty;
            DeviceIpAddress = string.Empty;
            Progress = 0;
        }
        #endregion

        #region 'Public properties'

        public string OperationsIdentifier { get; set; }

        public string AdditionalIdentifier { get; set; }

        public string DevicePhysicalAddress { get; set; }

        /// <summary>
        /// Formats a bare hex MAC into colon-separated pairs. An address that already contains a
        /// colon is returned unchanged, and empty or all-zero text gives an empty string. For
        /// example "001B1B123456" becomes "00:1B:1B:12:34:56": a colon follows each pair except the
        /// last, because i &lt; Length - 2 first fails at i = 10.
        /// </summary>
        public string DevicePhysicalAddressDisplay
        {
            get
            {
                if (DevicePhysicalAddress.Contains(":"))
                    return DevicePhysicalAddress;

                string phyAddr = string.Empty;
                if (string.IsNullOrEmpty(DevicePhysicalAddress))
                {
                    return phyAddr;
                }

                if (DevicePhysicalAddress.Equals("000000000000", StringComparison.InvariantCultureIgnoreCase))
                {
                    return phyAddr;
                }

                for (int i = 0; i < DevicePhysicalAddress.Length; i += 2)
                {
                    phyAddr += DevicePhysicalAddress.Substring(i, 2);
                    if (i < (DevicePhysicalAddress.Length - 2))
                    {
                        phyAddr += ":";
                    }
                }

                return phyAddr;
            }
        }

        public string DeviceIpAddress { get; set; }

        public ConfigStatusType StatusType { get; set; }

        public string ConfigurationType { get; set; }

        public int Priority { get; set; }

        public double Progress { get; set; }

        public string Data { get; set; }

        public string AdditionalInformation { get; set; }
        #endregion
    }
}
