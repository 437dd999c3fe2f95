/*
 * Counts digits as floor(log_base value) + 1, so 255 in base 16 gives 1 + 1 = 2.
 */
using System;

namespace Ixvalia.Pni.Discovery.Packets.Extensions
{
    public static class UIntExtensions
    {
        public static int DigitsCount(this uint value, double digitsBase)
        {
            return (int)(Math.Floor(Math.Log(value, digitsBase)) + 1);
        }
    }
}
