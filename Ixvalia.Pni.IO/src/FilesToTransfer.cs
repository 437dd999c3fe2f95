using System;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Enum declared to identify the files to upload.
    /// </summary>
    public enum FilesToTransfer
    {
        /// <summary>
        /// Specifies config file
        /// </summary>
        Config,

        /// <summary>
        /// Specifies debug file
        /// </summary>
        Debug,

        /// <summary>
        /// Specifies debug ext file
        /// </summary>
        DebugExt,

        /// <summary>
        /// Specifies log file
        /// </summary>
        LogFile,

        /// <summary>
        /// Specifies running cli file
        /// </summary>
        RunningCli,

        /// <summary>
        /// Specifies Main file
        /// </summary>
        Main,

        /// <summary>
        /// Specifies Boot file
        /// </summary>
        Boot,

        /// <summary>
        /// Specifies Alarms file
        /// </summary>
        Alarms,

        /// <summary>
        /// Specifies Factory file
        /// </summary>
        Factory,

        /// <summary>
        /// Specifies Syslog file
        /// </summary>
        Syslog,

        /// <summary>
        /// Specifies crash log file
        /// </summary>
        CrashLog,

        /// <summary>
        /// Specifies Banner file
        /// </summary>
        Banner,

        /// <summary>
        /// Specifies Other files
        /// </summary>
        Otherfiles,

        /// <summary>
        /// Files named by the download paths; each name is a distinct member, since the name is part
        /// of the file names and parameters built from it.
        /// </summary>
        Configuration, Certificates, Images, Logs, Lldp, Events_CPU1, RunningConfig, LogLocal, LogDisk, LogDiskBackup,
        LogLocalBackup, LogBoot, diag_data, RosOtherFiles, Firmware, BootCode, AlarmBuffer, Crashlog, FactoryConfig
    }
}
