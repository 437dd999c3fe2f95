/*
 * Holds one static logger for the assembly; it stays null until assigned.
 */
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.Discovery
{
    internal static class LoggerUtils
    {
        public static ILoggerService Logger;
    }
}
