/*
 * Holds the shared enumerations of the I/O layer: device operating systems, transport protocols,
 * the named actions a device can be asked to perform, and whether an action gets, sets or
 * generates. Several members are aliases that reuse an earlier member's value, so comparisons
 * treat them as equal.
 */
using System;

namespace Ixvalia.Pni.IO
{
    [Flags]
    public enum OSType
    {
        None = 0,
        VxWorks = 0,
        Scalance = 1,
        IxvaliaOS = 2,
        ROS = 4,
        ROX2 = 8,
        Lantronix = 16,
        ThirdParty = 32,
        Ios = 64,
        Xnet500 = 128,
        S7 = 256,
        /// <summary>
        /// These are aliases: Ros equals ROS (4), and SCALANCE and MSPS both equal Scalance (1), so
        /// ToString on such a value may return any name that shares it.
        /// </summary>
        Ros = ROS,
        SCALANCE = Scalance,
        MSPS = Scalance,
    }

    [Flags]
    public enum IOProtocolType
    {
        None = 0,
        Snmp = 1,
        Ssh = 2,
        NetConf = 3,
        Https = 4,
        Socket = 5,
        Dcp = 6,
        Rcdp = 7,
        Sftp = 8,
        Undefined = None,
    }

    /// <summary>
    /// Members without an initializer take the previous value plus one, starting from None = 0, so
    /// IpAddress is 1 and SubnetMask 2. Inserting a member anywhere shifts the value of every
    /// member after it.
    /// </summary>
    public enum IOActionName
    {
        // General
        None,
        IpAddress,
        SubnetMask,
        Gateway,
        DhcpClient,
        ProfinetName,

        SystemName,
        IMData, // Module Information

        SnmpVersion,
        ResetToFactory,
        StartFlashLed,
        StopFlashLed,
        FirmwareUpdate,
        Ping,
        ChangePassword,
        DiagnosticDownload,
        ConfigurationUpload,
        ConfigurationDownload,

        // Network
        Time,
        DnsProxy,
        SyslogClient,
        NtpClient,
        RadiusClient,
        DhcpServer,

        // Wi-Fi
        Ssid,
        WlanMode,
        Country,
        Channel,
        Frequency,
        SsidSecurity,

        // Security
        StaticVlans,
        VlanIpAddresses,
        SslCertificate,
        SshKey,
        HardeningProfile,
        Firewall,
        SinemaRcClient,
        PasswordProtection,

        SystemData,

        // Used for scanning and identification purposes
        Rox2DeviceInformation,
        RosDeviceInformation,
        ScalanceDeviceInformation,

        GetSNMP,
        SnmpServerVersion,
        SnmpV1V2cReadCommunity,
        SnmpV1V2cWriteCommunity,
        SnmpV3User,
        SnmpReadWritePermission,

        GetDhcpParameters,
        SetDhcpParameters,
        ResetToProfinetDefault,

        Profibus,

        LocatingManagerIp,

        GetDeviceLanIPAddress,
        GetDeviceFoundIPAddress,
        GetFirmwareVersion,
        GetRunningConfigUsb,
        GetClockTime,
        ReadStagingValue,
        GetPortStatus,
        SetDhcpSnmpNtpTimeDST,
        GetImData,
        GetAvailableInterfaces,
        GetPLNetConfig,

        // Names the callers use for the actions above
        ConfigureNetwork = IpAddress,
        SetIpConfiguration = IpAddress,
        SetPasswordConfig = ChangePassword,
        SetDeviceCredentials = ChangePassword,
        ReadImData = IMData,
        DeviceSystemData = SystemData,
        GetSnmpVersion1 = GetSNMP,
        SnmpServerVersion3 = SnmpV3User,
        SnmpReadWrite = SnmpReadWritePermission
    }

    public enum IOActionType
    {
        Get,
        Set,
        Generate,
        /// <summary>
        /// Getter, Read and LaunchDeviceDiscovery equal Get (0), while Setter and Update equal Set
        /// (1). A plain member added after LaunchDeviceDiscovery would get 1 and collide with Set.
        /// </summary>
        Getter = Get,
        Setter = Set,
        Update = Set,
        Read = Get,
        LaunchDeviceDiscovery = Get
    }
}
