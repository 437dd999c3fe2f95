using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.DeviceConfigurations
{
    /// <summary>
    /// Message to send device configuration status.
    /// </summary>
    internal class SendDeviceConfigurationStatus : BaseMessage
    {
        /// <summary>
        /// Constructs instance of the class <see cref="SendDeviceConfigurationStatus"/>.
        /// </summary>
        /// <param name="status">Device  configuration status.</param>
        public SendDeviceConfigurationStatus(DeviceConfigurationStatus status)
        {
            // The status is held by reference and the property has no setter, so it is fixed once
            // the message is created.
            DeviceConfigurationStatus = status;
        }

        /// <summary>
        /// Gets device configuration status.
        /// </summary>
        public DeviceConfigurationStatus DeviceConfigurationStatus { get; }
    }
}
