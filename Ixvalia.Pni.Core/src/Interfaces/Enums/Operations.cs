using System;

namespace Ixvalia.Pni.Core.Interfaces.Enums
{
    /// <summary>
    /// Represents the differnent type of bitwise OR operations that can be performed on multiple enum values, 
    /// the bitwise operation is useful to send multiple operations to the kine task list and also good when sending multiple  operations from the UI.
    /// </summary>
    [Flags]
    public enum Operations
    {
        /// <summary>
        /// no operayion 
        /// </summary>
        None = 0,
        /// <summary>
        /// Set device IP index value 1
        /// </summary>
        SetIp = 1,
        /// <summary>
        /// Set DHCP parameter index value  2
        /// </summary>
        SetDhcpParameters = 2,
        /// <summary>
        /// Set Profinet name  index value  4
        /// </summary>
        SetProfinetName = 4,
        /// <summary>
        /// Set IM data  index value  8
        /// </summary>
        SetImData = 8,
        /// <summary>
        /// Set system data (location and name )  index value  16
        /// </summary>
        SetSystemData = 16,
        /// <summary>
        /// Set login credentials  index value  32
        /// </summary>
        SetCredentials = 32,
        /// <summary>
        /// Set profibus parameters    index value  64
        /// </summary>
        SetProfiBus = 64,
        /// <summary>
        /// reset to factory  index value  128
        /// </summary>
        ResetToFactory = 128,
        /// <summary>
        /// Start flash 256
        /// </summary>
        StartFlashLed = 256,
        /// <summary>
        /// Stop flash 512
        /// </summary>
        StopFlashLed = 512,
        /// <summary>
        /// Reset Profinet Naame   1024
        /// </summary>
        ResetToProfinetDefault = 1024,
        /// <summary>
        /// set snmp information 2048
        /// </summary>
        SetSnmp = 2048,
        /// <summary>
        /// read  im data ( name of device for example) 4096
        /// </summary>
        ReadImData = 4096,
        /// <summary>
        /// Read profubs Information 8192
        /// </summary>
        GetProfibusParameters = 8192,
        /// <summary>
        /// Read DHCP Information 16384
        /// </summary>
        GetDhcpParameters = 16384,
        /// <summary>
        /// read system data 32768
        /// </summary>
        GetSystemData = 32768 ,
        /// <summary>
        /// read smnp 65536
        /// </summary>
        GetSNMP = 65536,
        /// <summary>
        /// Firmware update flag value 131072
        /// </summary>
        FirmwareUpdate = 131072,
        /// <summary>
        /// Locating Manager Ip 4194304
        /// </summary>
        SetLocatingManagerIp   = 4194304,
        GetIPv4BasicSettings = 262144,
        PortStatusGetAccess = 524288,
        PortStatusSetAccess = 1048576,
        PortMirroringSetAccess = 2097152,
        GetAvailableInterfaces = 8388608,
        GetMultiFieldConfigurations = 16777216,
        GetBackplaneLldp = 33554432,
        GetPLNetConfig = 67108864,
        Invalid = None,
        IPConfiguration = SetIp,
        SetIpConfiguration = SetIp,
        IPv4BasicSettingsSetAddress = SetIp,
        DHCPConfiguration = SetDhcpParameters,
        ProfinetName = SetProfinetName,
        ImData = SetImData,
        ProfibusConfiguration = SetProfiBus,
        SystemData = SetSystemData,
        CredentialData = SetCredentials,
        SetDeviceCredentials = SetCredentials,
        SNMPConfigurationData = SetSnmp,
        SetSnmpData = SetSnmp,
        GetSnmpData = GetSNMP,
        LocatingManagerData = SetLocatingManagerIp,
        GetImData = ReadImData,
        IOReadIm = ReadImData,
        GetSystemDataDaylightSavingsTimeNtpServerAndSnmp = GetSystemData,
        OperationLaunchDeviceDiscovery = GetSystemData,
    }
}
