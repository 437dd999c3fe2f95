using System;


namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Bit flags, so one value can match several families. None is 0 and does not take part in
    /// HasFlag tests.
    /// </summary>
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
        Unreachable = 524288,
        MspsCompact = 1048576,
        Vxworks200Compact = 2097152,
        ScalanceExtended = 4194304,
        NotInitialized = None,
        Unknown = Any,
        Unknow = Any,
        Unsupported = CouldNotDetermine,
        Other = Others,
        Msps = ScalanceMsps,
        Vxworks200 = ScalanceVxWorks200,
        Vxworks300 = ScalanceVxWorks300400,
        ROS = NornedexROS,
        ROX = NornedexROX2,
        IeOrPbLink = IepbLink,
        Scalance300400 = ScalanceMsps,
        Scalance600 = ScalanceVxWorks300400,
        Scalance200 = ScalanceVxWorks200,
        Scalance200W = ScalanceVxWorks200W,
        Scalance300W = ScalanceMspsW,
        Scalance = ScalanceMsps | ScalanceVxWorks200 | ScalanceVxWorks300400 | ScalanceVxWorks200W | ScalanceVxWorks500 | ScalanceMspsW
    }
}
