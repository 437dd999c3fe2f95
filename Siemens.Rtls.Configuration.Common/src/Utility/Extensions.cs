/*
 * Yields each declared member of the value's enum type that is a single bit and is set in the
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Siemens.Rtls.Configuration.Common.Utility
{
    public static class Extensions
    {
        public static IEnumerable<Enum> GetUniqueFlags(this Enum flags)
        {
            ulong flag = 1;
            foreach (var value in Enum.GetValues(flags.GetType()).Cast<Enum>())
            {
                ulong bits = Convert.ToUInt64(value);
                while (flag < bits)
                {
                    flag <<= 1;
                }

                // Only exact powers of two pass: for example, a combined member 3 leaves flag at 4
                // and is skipped.
                if (flag == bits && flags.HasFlag(value))
                {
                    yield return value;
                }
            }
        }
    }
}
