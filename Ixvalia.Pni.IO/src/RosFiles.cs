/*
 * Groups file name constants so callers share one spelling.
 */
namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Being const, these strings are copied into each referencing assembly at compile time, so
    /// changing one requires rebuilding its callers.
    /// </summary>
    public static class RosFiles
    {
        public const string ConfigFile  = "config.csv";
        public const string MainFile    = "main.bin";
        public const string BootFile    = "boot.bin";

        /// <summary>
        /// Unlike the other names here, this one has no file extension.
        /// </summary>
        public const string Alarms      = "alarms";

        public const string SyslogFile  = "syslog.txt";
        public const string CrashLogFile = "crashlog.txt";

        public const string BannerFile  = "banner.txt";
        public const string FactoryFile = "factory.txt";
    }
}
