/*
 * Plain holder pairing a device's current scan data with new configuration data, plus a completion
 * flag.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class DeviceConfigurationsActionData
    {
        public DeviceScanData CurrentDeviceData { set; get; }
        public DeviceScanData NewConfigurationData { set; get; }
        public bool IsSetIpOperationCompleted { set; get; }
    }
}
