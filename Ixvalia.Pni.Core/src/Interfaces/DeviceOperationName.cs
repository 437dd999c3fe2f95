namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     This enum contains the list of supported Operations performed
    ///     on the Device
    /// </summary>
    public enum DeviceOperationName
    {
        /// <summary>
        ///     Default State
        /// </summary>
        None,

        /// <summary>
        ///     IpAddress configuration Context
        /// </summary>
        IpAddress,

        /// <summary>
        /// Station name configuration.
        /// </summary>
        ProfinetName,

        /// <summary>
        ///     IMDataConfigruation Context
        /// </summary>
        IMData,
        /// <summary>
        ///     DhcpConfiguration Context
        /// </summary>
        Dhcp,

        /// <summary>
        ///     SnmpSystemDataConfigruation Context
        /// </summary>
        SystemData,

        /// <summary>
        ///     UserName and Password
        /// </summary>
        Credentials,

        /// <summary>
        ///     Snmp Configuration Context
        /// </summary>
        Snmp,

        /// <summary>
        /// PROFIBUS bus parameters.
        /// </summary>
        Profibus,

        Ping,

        Flash,

        /// <summary>
        /// Resets the device to the default profinet name
        /// </summary>
        ResetToProfinetDefault,

        /// <summary>
        ///     ResetToFactory
        /// </summary>
        ResetToFactory,

        OpenInBrowser,

        Firmware,

        Restart,

        ScalanceFamily,

        NornedexFamily,

        Backup,

        Restore,

        IdentifyOperation,
        SetEnableDisable,
        SetInformation,
        SetPassword,
        UnSetAttributes,
        SetAttributes,
        SetAgentMode,
        SetVlanConfig,
        SetCLIEnableAccessPassword,
        SetIpSettingsOperation,
        SetMrpAdminState,
        SET_IP_ADDRESS = IpAddress,
        DEVICE_FIRMWARE_UPDATE = Firmware,
        UploadFirmware = Firmware,
        DEVICE_RESTART = Restart,
        Restart_Device = Restart,
        GET_DEVICE_FAMILY_NAME = ScalanceFamily,
        Layer3Request = ScalanceFamily,
        GetScalanceDeviceFamily = ScalanceFamily,
        GetNornedexDeviceFamily = NornedexFamily,
        DEVICE_FIRMWARE_DOWNLOAD = Backup,
        FileDownload = Backup,
        DEVICE_FIRMWARE_UPLOAD = Restore,
        DeviceConfigurationData = Restore
    }
}
