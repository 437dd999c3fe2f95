using System.Collections.Generic;
using Ixvalia.Pni.Core.Interfaces;


namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     This interface provides the details of the Device that has been
    ///     discovered in the network
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Free-form scenario tag that callers can set.
        /// </summary>
        string Scenario { get; set; }

        /// <summary>
        ///     Mac address of the device , Unique Identifier of the Device
        /// </summary>
        string MacAddress { get; }

        /// <summary>
        ///     Type of the Device eg SCALANCE W788-2MII
        /// </summary>
        string DeviceType { get; }

        /// <summary>
        ///     Device Identifier
        /// </summary>
        string DeviceId { get; }

        /// <summary>
        ///     Device MLFB
        /// </summary>
        string MLFB { get; }

        /// <summary>
        ///     Device Serial Number
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        ///     Device Operating System type
        /// </summary>
        DeviceOperatingSystem OperatingSystem { get; }

        /// <summary>
        /// Family as detected; it may be CouldNotDetermine until the background fetch ends.
        /// </summary>
        DeviceFamily Family { get; }

        /// <summary>
        ///     Iterface IP Address configurations Eg IP,Subnet ,Router and Use Route flag
        /// </summary>
        IpAddressConfiguration IpConfiguration { get; }

        /// <summary>
        ///     List of device configuration supported eg. Dhcp, Snmp, Profinet ,ImData , SnmpSystem, ProfinetName
        /// </summary>
        IList<DeviceConfiguration> DeviceConfigurations { get; }

        /// <returns>Deep Copy of the current objct</returns>
        IDevice Clone();
    }
}
