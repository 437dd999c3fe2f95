using Newtonsoft.Json;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;
using System;
using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Class for pni file download.
    /// </summary>
    public class PniFileDownload : DeviceConfiguration
    {
        /// <summary>
        /// Configuration identifier
        /// </summary>
        private const string FileDownloadIdentifier = "FileDownloadConfiguration";

        /// <summary>
        /// Default transfer timeout
        /// </summary>
        private const string DefaultTransferTimeout = "300";

        /// <summary>
        /// Default Server Port
        /// </summary>
        private const string DefaultServerPort = "69";
        
        /// <summary>
        /// A null or empty serverPort falls back to "69", the standard TFTP port. TransferTimeout
        /// is always set to "300" here and has no parameter of its own.
        /// </summary>
        public PniFileDownload(DeviceScanData device, IList<FilesToTransfer> filesToDownload, string filePathToStore, bool subFolderNeeded, bool appendDateTime, ExtendFileNameWith extendFileNameWith, string serverAddress = null,  string serverPort = DefaultServerPort, PniFileTransferProtocol serverProtocol = PniFileTransferProtocol.TFTP, PniFileTransferServerType serverType = PniFileTransferServerType.External, IList<string> otherFiles = null)
            : base(FileDownloadIdentifier)
        {
            Device = device;
            FilesToDownload = filesToDownload;
            FilePathToStore = filePathToStore;
            IsSubFolderNeeded = subFolderNeeded;
            IsAppendDateTime = appendDateTime;
            ExtendFileNameWith = extendFileNameWith;
            TransferTimeout = DefaultTransferTimeout;
            ServerAddress = serverAddress;
            ServerPort = serverPort;
            ServerProtocol = serverProtocol;
            ServerType = serverType;
            // Starts empty and is meant to be filled per file as downloads finish.
            // RosOtherFilePaths is not set here, so it stays null until someone assigns it.
            DownloadFilePaths = new Dictionary<FilesToTransfer, string>();
            RosOtherFiles = otherFiles;

            // The default parameter only covers an omitted argument. This check also catches an
            // explicit null or "" passed in.
            if (String.IsNullOrEmpty(ServerPort))
            {
                ServerPort = DefaultServerPort;
            }
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        public DeviceScanData Device { get;  }

        /// <summary>
        /// Gets the files to download
        /// </summary>
        public IList<FilesToTransfer> FilesToDownload { get;  }

        /// <summary>
        /// Gets or sets file path to store
        /// </summary>
        public string FilePathToStore { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsSubFolderNeeded.
        /// </summary>
        public bool IsSubFolderNeeded { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsAppendDateTime.
        /// </summary>
        public bool IsAppendDateTime { get; set; }

        /// <summary>
        /// Gets or sets ExtendFileNameWith.
        /// </summary>
        public ExtendFileNameWith ExtendFileNameWith { get; set; }

        /// <summary>
        /// Gets or sets the transfer timeout.
        /// </summary>
        [JsonProperty(PropertyName = "TransferTimeout")]
        public string TransferTimeout { get; set; }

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
        /// Gets the Server Protocol.
        /// </summary>
        public PniFileTransferProtocol ServerProtocol { get; }

        /// <summary>
        /// Gets the Server Type.
        /// </summary>
        public PniFileTransferServerType ServerType { get; }

        /// <summary>
        /// Gets or sets the download fulder path.
        /// </summary>
        public string DownloadFolderPath { get; set; }

        /// <summary>
        /// Gets or sets the current file being downloaded.
        /// </summary>
        public FilesToTransfer CurrentFile { get; set; }

        /// <summary>
        /// Gets or sets the downloaded file paths.
        /// </summary>
        public Dictionary<FilesToTransfer, string> DownloadFilePaths { get; set; }

        /// <summary>
        /// Gets the other ros files.
        /// </summary>
        public IList<string> RosOtherFiles { get;  }

        /// <summary>
        /// Gets or sets the current ros other file.
        /// </summary>
        public string CurrentRosOtherFile { get; set; }

        /// <summary>
        /// Gets or sets the other ros file paths.
        /// </summary>
        public IDictionary<string, string> RosOtherFilePaths { get; set; }

        /// <summary>
        /// Updates the device.
        /// </summary>
        /// <param name="device">Device.</param>
        public override void UpdateDevice(IDevice device)
        {
        }

        /// <summary>
        /// Clone device configuration.
        /// </summary>
        /// <returns></returns>
        public override DeviceConfiguration Clone() => null;
    }
}
