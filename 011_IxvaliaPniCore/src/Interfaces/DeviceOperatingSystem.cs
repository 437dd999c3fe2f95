using System;


namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// One bit per operating system, so they can be combined.
    /// </summary>
    [Flags]
    public enum DeviceOperatingSystem 
    {
        None = 0,
        SCALANCE = 1 << 0,
        VXWORKS = 1 << 1,
        ROS = 1 << 2,
        ROX2 = 1 << 3,
        SINECOS = 1 << 4,
        LANTRONICS = 1 << 5,
        RFID = 1 << 6,
        S71500 = 1 << 7,
        PERX = 1 << 8,
        S71200 = 1 << 9,
        S7300 = 1 << 10,
    }
}
