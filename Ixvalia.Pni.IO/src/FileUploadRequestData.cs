using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;
using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Request model for uploading files to devices through a transfer server. Unlike the download
    /// request, it takes PniDevice items.
    /// </summary>
    public class FileUploadRequestData : BaseModel
    {
        /// <summary>
        /// Gets or sets the devices.
        /// </summary>
        public List<PniDevice> Devices { get; set; }

        /// <summary>
        /// Gets or sets the server address
        /// </summary>
        public string ServerAddress { get; set; }

        /// <summary>
        /// Gets or sets the server port
        /// </summary>
        public string ServerPort { get; set; }

        /// <summary>
        /// Gets or sets the file to upload
        /// </summary>
        public IList<string> FileToUpload { get; set; }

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
    }
}
