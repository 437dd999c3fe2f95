using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;
using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Request model for a firmware update. TargetVersion and IsRoxVersionGreater are passed on to
    /// PniFirmwareUpdate.
    /// </summary>
    public class FirmwareUploadRequestData : BaseModel
    {
        /// <summary>
        /// Gets or sets the devices.
        /// </summary>
        public IList<PniDevice> Devices { get; set; }

        /// <summary>
        /// Gets or sets the server address
        /// </summary>
        public string ServerAddress { get; set; }

        /// <summary>
        /// Gets or sets the server port
        /// </summary>
        public string ServerPort { get; set; }

        /// <summary>
        /// Gets or sets the firmware file path
        /// </summary>
        public IList<string> FirmwareFilePath { get; set; }

        /// <summary>
        /// Gets or sets the ServerType
        /// </summary>
        public PniFileTransferServerType ServerType { get; set; }

        /// <summary>
        /// Gets or sets the protocol type
        /// </summary>
        public PniFileTransferProtocol ServerProtocol { get; set; }

        /// <summary>
        /// Gets or sets the Device Operating system
        /// </summary>
        public DeviceOperatingSystem DeviceOperatingSystem { get; set; }

        /// <summary>
        /// Gets or sets the Target version
        /// </summary>
        public string TargetVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether RoX version greater
        /// </summary>
        public bool IsRoxVersionGreater { get; set; }
    }
}
