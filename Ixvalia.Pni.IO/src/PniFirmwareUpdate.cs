using Newtonsoft.Json;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using System;
using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Class for firmware update.
    /// </summary>
    public class PniFirmwareUpdate : DeviceConfiguration
    {
        /// <summary>
        /// Configuration identifier
        /// </summary>
        private const string FirmwareUpdateIdentifier = "FirmwareUpdateConfigruation";

        /// <summary>
        /// Default Overwrite Firmware
        /// </summary>
        private const string DefaultOverwriteFirmware = "Always";

        /// <summary>
        /// Default Firmware Option For same version
        /// </summary>
        private const string DefaultFirmwareOption = "false";

        /// <summary>
        /// Default transfer timeout.
        /// </summary>
        private const string DefaultTransferTimeout = "300";

        /// <summary>
        /// Default Server Port
        /// </summary>
        private const string DefaultServerPort = "69";

        /// <summary>
        /// The server type defaults to Internal here, while download and upload default to
        /// External. A null or empty port becomes "69".
        /// </summary>
        public PniFirmwareUpdate(IList<IDevice> devices, string serverAddress, string serverPort, IList<string> firmwareFilePaths, PniFileTransferProtocol serverProtocol = PniFileTransferProtocol.TFTP, PniFileTransferServerType serverType = PniFileTransferServerType.Internal, string targetVersion=null, bool isRoxVersionGreater = false)
            : base(FirmwareUpdateIdentifier)
        {
            ServerAddress = serverAddress;
            ServerPort = serverPort;
            // Checks the property right after it is assigned, so a null or empty argument ends as
            // "69".
            if (String.IsNullOrEmpty(ServerPort))
            {
                ServerPort = DefaultServerPort;
            }
            FirmwareFiles = firmwareFilePaths;
            Devices = devices;
            // Both are fixed defaults: overwrite is "Always" and same-version is "false". Callers
            // who need other values must set them after construction.
            OverwriteFirmware = DefaultOverwriteFirmware;
            FwVersionSame = DefaultFirmwareOption;
            TransferTimeout = DefaultTransferTimeout;
            ServerType = serverType;
            ServerProtocol = serverProtocol;
            TargetVersion = targetVersion;
            IsRoxVersionGreater = isRoxVersionGreater;

            // A getter-only property, so this is the only dictionary instance.
            CurrentFile=new Dictionary<String,String>();
        }

        /// <summary>
        /// Gets the devices.
        /// </summary>
        public IList<IDevice> Devices { get; }

        /// <summary>
        /// Gets or sets the server address.
        /// </summary>
        [JsonProperty(PropertyName = "ServerAddress")]
        public string ServerAddress { get; set; }

        /// <summary>
        /// Gets or sets the server port.
        /// </summary>
        [JsonProperty(PropertyName = "ServerPort")]
        public string ServerPort { get; set; }

        /// <summary>
        /// Gets or sets the firmware files.
        /// </summary>
        [JsonProperty(PropertyName = "FirmwareFile")]
        public IList<string> FirmwareFiles { get; set; }

        /// <summary>
        /// Gets or sets the transfer timeout.
        /// </summary>
        [JsonProperty(PropertyName = "TransferTimeout")]
        public string TransferTimeout { get; set; }

        /// <summary>
        /// Gets or sets Overwrite Firmware Option
        /// </summary>
        [JsonProperty(PropertyName = "OverwriteFirmware")]
        public string OverwriteFirmware { get;set; }

        /// <summary>
        /// Gets or sets the firmware option for same version
        /// </summary>
        [JsonProperty(PropertyName = "FwVersionSame")]
        public string FwVersionSame { get; set; }

        /// <summary>
        /// Gets or sets the Server Protocol.
        /// </summary>
        public PniFileTransferProtocol ServerProtocol { get; set; }

        /// <summary>
        /// Gets or sets the Server Tpye.
        /// </summary>
        public PniFileTransferServerType ServerType { get; set; }

        /// <summary>
        /// File entries for the transfer in progress. Callers fill it; it is never replaced.
        /// </summary>
        public IDictionary<String,String> CurrentFile { get; }

        /// <summary>
        /// Fixed at construction; null when no target version was given.
        /// </summary>
        public string TargetVersion { get; }

        /// <summary>
        /// Fixed at construction; defaults to false.
        /// </summary>
        public bool IsRoxVersionGreater { get; }


        /// <summary>
        /// Updates the device.
        /// </summary>
        /// <param name="device">device.</param>
        public override void UpdateDevice(IDevice device)
        {
        }

        /// <summary>
        /// Clone device configuration.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public override DeviceConfiguration Clone() => null;
    }
}
