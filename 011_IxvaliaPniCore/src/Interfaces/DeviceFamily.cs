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
        Ident = 16384
    }
}
