using System;

namespace Ixvalia.Pni.Core.Interfaces.Enums
{
    /// <summary>
    /// Represents the type of the column in the scan device UI 
    /// </summary>
    [Flags]
    public enum DeviceListColumn
    {
        /// <summary>
        /// Default none state
        /// </summary>
        None = 0,
        /// <summary>
        /// Represents Action Column
        /// </summary>
        Action = 1,
        /// <summary>
        /// Represents Status Column
        /// </summary>
        Status = 2,
        /// <summary>
        /// Represents Manufacturer Column
        /// </summary>
        Manufacturer = 4,
        /// <summary>
        /// Represents Ipaddress column
        /// </summary>
        IpAddress = 8,
        /// <summary>
        /// Represents MAC address column
        /// </summary>
        MacAddressDisplay = 16,
        /// <summary>
        /// Represents Order Numer  column
        /// </summary>
        MLFB = 32,
        /// <summary>
        /// Represents Maufacturer firmwarecolumn
        /// </summary>
        OSVersion = 64,
        /// <summary>
        /// Represents Serial Number column
        /// </summary>
        SerialNumber = 128,
        /// <summary>
        /// Represents profinet name colimn
        /// </summary>
        NameOfStation = 256,
        /// <summary>
        /// Represents the subnet column
        /// </summary>
        Subnet = 512,
        /// <summary>
        /// Represents the gateway column
        /// </summary>
        Gateway = 1024,
        /// <summary>
        /// Represents the SystemName column
        /// </summary>
        SystemName = 2048,
        /// <summary>
        /// Represents the SystemLocation column
        /// </summary>
        SystemLocation = 4096,
        /// <summary>
        /// Represents the protocol used to identify the device on the network
        /// </summary>
        ScanProtocol = 8192

    }
}
