using Ixvalia.Pni.Core.Interfaces;
using System.Collections.Generic;

namespace Ixvalia.Pni.DeviceConfigurations
{
    /// <summary>
    /// Restart request for a list of devices, with the restart timeout held as a string.
    /// </summary>
    public class PniRestartDevice : DeviceConfiguration
    {
        /// <summary>
        /// The default timeout is the text "0".
        /// </summary>
        public const string DefaultRestartTimeout = "0";
        private const string RestartDeviceIdentifier = "RestartDeviceConfigruation";

        public PniRestartDevice(IList<IDevice> devices)
            : base(RestartDeviceIdentifier)
        {
            Devices = devices;
            RestartTimeout = DefaultRestartTimeout;
        }

        public IList<IDevice> Devices { get; }
        public string RestartTimeout { get; set; }

        /// <summary>
        /// Does nothing for any device.
        /// </summary>
        public override void UpdateDevice(IDevice device)
        {

        }

        public override DeviceConfiguration Clone()
        {
            // Returns null instead of a copy.
            return null;
        }
    }
}
