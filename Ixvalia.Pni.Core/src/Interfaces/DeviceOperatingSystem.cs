/*
 * Bit flags for device operating systems on bits 0 to 14, with many aliases that share a bit. For
 * instance, VxWorks equals SCALANCE (bit 0), not VXWORKS (bit 1).
 */
using System;


namespace Ixvalia.Pni.Core.Interfaces
{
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
        SCALANCE_OS_EOS = SCALANCE,
        SCALANCE_OS_ROS6 = ROS,
        SCALANCE_OS_ANY = ROX2,
        SCALANCE_OS_GRFID_RCCOM = RFID,
        // Names the firmware parser factory selects its parser by.
        WindowsEmbedded = SCALANCE,
        CP1604 = VXWORKS,
        Linux = ROS,
        Rox = ROX2,
        ROX = ROX2,
        ScalanceRox2 = ROX2,
        ScalanceRos = ROS,
        ScalanceMsps = SCALANCE,
        VxWorks = SCALANCE,
        S7_1200 = S71200,
        /// <summary>
        /// Undefined and Unknown are 0, so HasFlag with either returns true for every value.
        /// </summary>
        Undefined = None,
        Unknown = None,
        /// <summary>
        /// New bits resume at 1 &lt;&lt; 11, after S7300 at 1 &lt;&lt; 10.
        /// </summary>
        ScalanceRox3 = 1 << 11,
        Simatic_V6 = 1 << 12,
        Sinema_RemoteConnect = 1 << 13,
        RuggedHwOs = 1 << 14,
    }
}
