/*
 * Byte values for the controller field of service messages; CPU_LOCAL equals the 0xFF default that
 * SMGR uses.
 */
namespace Siemens.Rtls.Configuration.Protocols
{
    public class CPU
    {
        public const byte CPU1 = 0x01;
        public const byte CPU2 = 0x02;
        public const byte CPU3 = 0x03;
        public const byte CPU4 = 0x04;
        public const byte CPU_LOCAL = 0xFF;
        public const byte CPU_REMOTE = 0x08;
    }
}
