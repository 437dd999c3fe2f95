/*
 * Profibus baud rate codes, which do not follow speed order: 45.45 kbps is 11, 5 and 10 are
 * unused, and 0xFF marks unknown.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum ProfibusBaudrate
    {
        NinePointSixKbps = 0,
        NineteenPointTwoKbps = 1,
        FortyFivePointFourFiveKbps = 11,
        NinetyThreePointSevenFiveKbps = 2,
        OneEightySevenPointFiveKbps = 3,
        FiveHundredKbps = 4,
        OnePointFiveMbps = 6,
        ThreeMbps = 7,
        SixMbps = 8,
        TwelveMbps = 9,
        Unknown = 0xFF
    }
}
