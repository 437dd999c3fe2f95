namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Numbered by position from ApplicationCore = 0. Inserting or reordering members shifts every
    /// later value seen by readers of stored log data.
    /// </summary>
    public enum LogScenario
    {
        ApplicationCore,
        FileServer,
        DeviceScan,
        BackgroundInfoFetch,
        AppSettings,
        IOService,
        PCapService,
        UserManagement,
        GetDeviceConfigs,
        SetDeviceConfigs,
        Device,
        Ping,
        FirmwareUpload ,
        FilesDownload,
        FilesUpload,
        Flash,
        NonDefaultSettings,
        JobExecutionSystem,
        ParseFirmwareFile
    }
}
