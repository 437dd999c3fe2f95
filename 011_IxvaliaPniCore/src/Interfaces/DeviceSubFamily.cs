using System;


namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Bit flags that match the product lines inside DeviceFamily.
    /// </summary>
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
        ScalanceXP = 65536
    }
}
