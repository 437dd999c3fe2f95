namespace Ixvalia.Pni.Core.Interfaces.Enums
{
    /// <summary>
    /// Represents the type of transmission rate 
    /// </summary>
    public enum ProfibusTransmissionRate
    {
        /// <summary>
        /// A transmission rate of 9.6 kbit/s in RS485 mode 
        /// </summary>
        NinePointSixKbps = 0,
        /// <summary>
        /// A transmission rate of 19.2 kbit/s in RS485 mode 
        /// </summary>
        NineteenPointTwoKbps = 1,
        /// <summary>
        /// A transmission rate of 45.45 kbit/s in RS485 mode     
        /// </summary>
        FortyFivePointFourFiveKbps = 11,
        /// <summary>
        /// A transmission rate of 93.75 kbit/s in RS485 mode 
        /// </summary>
        NinetyThreePointSevenFiveKbps = 2,
        /// <summary>
        /// A transmission rate of 187.5 kbit/s in RS485 mode
        /// </summary>
        OneEightySevenPointFiveKbps = 3,
        /// <summary>
        /// A transmission rate of 500 kbit/s in RS485 mode
        /// </summary>
        FiveHundredKbps = 4,
        /// <summary>
        /// A transmission rate of 1.5 Mbit/s in RS485 mode
        /// </summary>
        OnePointFiveMbps = 6,
        /// <summary>
        /// A transmission rate of 3 Mbit/s in RS485 mode  
        /// </summary>
        ThreeMbps = 7,
        /// <summary>
        /// A transmission rate of 6 Mbit/s in RS485 mode 
        /// </summary>
        SixMbps = 8,
        /// <summary>
        /// A transmission rate of 12 Mbit/s in RS485 mode
        /// </summary>
        TwelveMbps = 9,
        /// <summary>
        /// Unknown transmission rate 
        /// </summary>
        Unknown = 255
    }
}
