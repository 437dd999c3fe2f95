using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;
using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Request model for downloading files from scanned devices. It holds the storage options, the
    /// list of files and the transfer server settings.
    /// </summary>
    public class FileDownloadRequestData : BaseModel
    {
        /// <summary>
        /// Gets or sets the Device Operating system
        /// </summary>
        public DeviceOperatingSystem DeviceOperatingSystem { get; set; }

        /// <summary>
        /// Gets or sets the Destination path
        /// </summary>
        public string DestinationPath { get; set; }

        /// <summary>
        /// Gets or sets ExtendFileNameWith.
        /// </summary>
        public ExtendFileNameWith ExtendFileNameWith { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether CreateSubFolder.
        /// </summary>
        public bool CreateSubFolder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether AppendDateTime.
        /// </summary>
        public bool AppendDateTime { get; set; }

        /// <summary>
        /// Gets or sets the files to download
        /// </summary>
        public IList<FilesToTransfer> FilesToDownload { get; set; }

        /// <summary>
        /// Gets or sets the devices
        /// </summary>
        public IList<DeviceScanData> Devices { get; set; }

        /// <summary>
        /// Gets or sets the server protocol
        /// </summary>
        public PniFileTransferProtocol ServerProtocol { get; set; }

        /// <summary>
        /// Gets or sets the server type
        /// </summary>
        public PniFileTransferServerType ServerType { get; set; }

        /// <summary>
        /// Gets or sets the server address
        /// </summary>
        public string ServerAddress { get; set; }

        /// <summary>
        /// Gets or sets the server port
        /// </summary>
        public string ServerPort { get; set; }

        /// <summary>
        /// Gets or sets the other ros files.
        /// </summary>
        public IList<string> OtherFileNames { get; set; }
    }
}
