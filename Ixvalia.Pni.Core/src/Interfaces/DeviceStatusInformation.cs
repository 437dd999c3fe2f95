/*
 * Device status message that also carries the operations identifier it belongs to, an optional
 * device object and a flag saying whether that device was updated; the optional values default to
 * null, false and empty strings.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public class DeviceStatusInformation : DeviceStatus
    {
        public DeviceStatusInformation(string deviceIdentifier, DeviceStatusType status, string operationsIdentifier,
            IDevice device = null, bool isDeviceUpdated = false, string description = "",
            string addionalInformation = "", bool requireNotification = false)
            : base(deviceIdentifier, status, description, addionalInformation, requireNotification)
        {
            Device = device;
            IsDeviceUpdated = isDeviceUpdated;
            OperationsIdentifier = operationsIdentifier;
        }

        public string OperationsIdentifier { get; }

        public IDevice Device { get; }

        public bool IsDeviceUpdated { get; }
    }
}
