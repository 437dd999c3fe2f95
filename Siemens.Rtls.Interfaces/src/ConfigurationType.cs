/*
 * Bit flags naming configuration reads and writes, with each base member a distinct power of two
 * so several can be combined, for example SetDeviceIp | SetSubnetMaskDepth gives 24.
 */
using System;

namespace Siemens.Rtls.Interfaces
{
    /// <summary>
    /// Represents the type of the configuration
    /// </summary>
    [System.Flags]
    public enum ConfigurationType
    {
        None = 0,
        GetDhcp = 1,
        GetAdditionalInfo = 2,
        GetMlfb = 4,
        SetDeviceIp = 8,
        SetSubnetMaskDepth = 16,
        SetGatewayIpAddress = 32,
        SetLocatingManagerIpAddress = 64,
        SetDhcp = 128,
        /// <summary>
        /// The members from here on are aliases; Get, ResetIpConfigToStatic and deviceIPWrite all
        /// equal GetDhcp (1), so they cannot be told apart at run time.
        /// </summary>
        NoOperation = None,
        Get = GetDhcp,
        ResetIpConfigToStatic = GetDhcp,
        deviceIPWrite = GetDhcp,
        BaseIp = SetDeviceIp,
        SetIpAddress = SetDeviceIp,
        SubnetMask = SetSubnetMaskDepth,
        SetSubnetMask = SetSubnetMaskDepth,
        GatewayIp = SetGatewayIpAddress,
        SetGateway = SetGatewayIpAddress,
        LocatingManagerIp = SetLocatingManagerIpAddress,
        SetLocatingManager = SetLocatingManagerIpAddress,
        EnableDhcp = SetDhcp,
    }
}
