/*
 * Bit flags for device families, with each named family on its own bit from 1 up to 1 << 29. A
 * value can carry several families at once and is tested with a bitwise and.
 */
using System;


namespace Ixvalia.Pni.Core.Interfaces
{
    [Flags]
    public enum DeviceFamily
    {
        None = 0,
        Any = 1,
        CouldNotDetermine = 2,
        Others = 4,
        ScalanceMsps = 8,
        ScalanceVxWorks200 = 16,
        ScalanceVxWorks300400 = 32,
        ScalanceVxWorks200W = 64,
        ScalanceVxWorks500 = 128,
        ScalanceMspsW = 256,
        IxvaliaOS = 512,
        NornedexROS = 1024,
        NornedexROX2 = 2048,
        IepbLink = 4096,
        RTLS = 8192,
        Ident = 16384,
        S7_1500 = 32768,
        Perx = 65536,
        S7_1200 = 131072,
        S7_300 = 262144,
        MspsCompact = 1048576,
        Vxworks200Compact = 2097152,
        ScalanceExtended = 4194304,
        /// <summary>
        /// Unknown is the same value as Any, which is 1 and not 0.
        /// </summary>
        Unknown = Any,
        ScalanceLpe = 8388608,
        Scalance_S = 16777216,
        Scalance_X = 33554432,
        /// <summary>
        /// Union of six bits, 8+16+32+64+128+256 = 504, so (family &amp; Scalance) != 0 matches any
        /// of them.
        /// </summary>
        Scalance = ScalanceMsps | ScalanceVxWorks200 | ScalanceVxWorks300400 | ScalanceVxWorks200W | ScalanceVxWorks500 | ScalanceMspsW,
        // Families the 024 handlers name that no part produces.
        SinemaRc = 1 << 26, ScalanceRox3 = 1 << 27, NonSiemensDevice = 1 << 28, PnioDevice = 1 << 29
    }
}
