/*
 * Bit flags for device sub-families, one bit each from 1 to 262144, followed by aliases that reuse
 * those bits under series names.
 */
using System;


namespace Ixvalia.Pni.Core.Interfaces
{
    [Flags]
    public enum DeviceSubFamily
    {
        None = 0,
        Any = 1,
        ScalanceM = 2,
        ScalanceS = 4,
        ScalanceXC = 8,
        ScalanceXB = 16,
        ScalanceXR = 32,
        ScalanceXF = 64,
        ScalanceW = 128,
        ScalanceX = 256,
        VxWorksX200 = 512,
        VxWorksX200W = 1024,
        VxWorksX300 = 2048,
        VxWorksX400 = 4096,
        VxWorksX500 = 8192,
        RX1400 = 16384,
        RX1500 = 32768,
        ScalanceXP = 65536,
        ScalanceS600 = 131072,
        ScalanceS602 = 262144,
        /// <summary>
        /// Unknown equals None, which is 0, unlike DeviceFamily where Unknown is 1. As a result,
        /// HasFlag(Unknown) is true for every value.
        /// </summary>
        Unknown = None,
        Generic = Any,
        Scalance600S = ScalanceS,
        Scalance600XeBrk = ScalanceXB,
        Scalance600XeC = ScalanceXC,
        Scalance600XeRing = ScalanceXR,
        Scalance600M = ScalanceM,
        Scalance600XeSPE = ScalanceXF,
        Scalance600X = ScalanceX,
        Scalance600W = ScalanceW,
        /// <summary>
        /// Scalance200 through Scalance500 map onto the VxWorksX200 to VxWorksX500 bits.
        /// </summary>
        Scalance200 = VxWorksX200,
        Scalance200W = VxWorksX200W,
        Scalance300 = VxWorksX300,
        Scalance400 = VxWorksX400,
        Scalance500 = VxWorksX500,
        ScalanceP = ScalanceXP
    }
}
