using System;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Enum for Extend File Name With.
    /// </summary>
    public enum ExtendFileNameWith
    {
        /// <summary>
        /// The device value that is added to a downloaded file name.
        /// </summary>
        IpAddress,

        MacAddress,

        ProfinetName,

        SystemName,

        IPAddress = IpAddress,
        MACAddress = MacAddress,
        DeviceName = SystemName,
        PortName = ProfinetName,
    }
}
