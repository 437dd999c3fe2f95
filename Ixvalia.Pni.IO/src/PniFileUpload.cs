using Newtonsoft.Json;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using System;
using System.Collections.Generic;


namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Class for pni file upload.
    /// </summary>
    public class PniFileUpload : DeviceConfiguration
    {
        /// <summary>
        /// Configuration identifier
        /// </summary>
        public const string FileUploadIdentifier = "FileUploadConfiguration";

        /// <summary>
        /// Default transfer timeout
        /// </summary>
        private const string DefaultTransferTimeout = "180";

        /// <summary>
        /// Default Server Port
        /// </summary>
        private const string DefaultServerPort = "69"; 
        
        /// <summary>
        /// The upload timeout defaults to "180", shorter than the "300" used for download and
        /// firmware update. A null or empty port becomes "69".
        /// </summary>
        public PniFileUpload(IList<IDevice> devices, string serverAddress, string serverPort, IList<string> fileToUpload, PniFileTransferProtocol serverProtocol = PniFileTransferProtocol.TFTP, PniFileTransferServerType serverType = PniFileTransferServerType.External)
                    : base(FileUploadIdentifier)
        {
            Devices=devices;
            ServerAddress = serverAddress;
            ServerPort = serverPort;
            FileToUpload = fileToUpload;
            ServerProtocol = serverProtocol; 
            ServerType = serverType;
            TransferTimeout = DefaultTransferTimeout;

            // Checks the parameter, not the property. The result is the same because the property
            // was just set from it.
            if(string.IsNullOrEmpty(serverPort))
            {
                ServerPort = DefaultServerPort;
            }
            // The property has only a getter, so this dictionary is the only instance. Callers
            // change its entries but cannot replace it.
            CurrentRosFile = new Dictionary<String,String>();
        }        

        /// <summary>
        /// Gets or sets the devices.
        /// </summary>
        public IList<IDevice> Devices { get; set; }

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
        /// Gets or sets the transfer timeout.
        /// </summary>
        [JsonProperty(PropertyName = "TransferTimeout")]
        public string TransferTimeout { get; set; }

        /// <summary>
        /// Gets or sets the Server Protocol.
        /// </summary>
        public PniFileTransferProtocol ServerProtocol { get; set; }

        /// <summary>
        /// Gets or sets the Server Type.
        /// </summary>
        public PniFileTransferServerType ServerType { get; set; }

        /// <summary>
        /// Gets or sets the file to upload.
        /// </summary>
        public IList<string> FileToUpload { get; set;}

        /// <summary>
        /// Gets the current ros file.
        /// </summary>
        public IDictionary<string, string> CurrentRosFile { get; }

        /// <summary>
        /// Updates the device.
        /// </summary>
        /// <param name="device">Device.</param>
        public override void UpdateDevice(IDevice device)
        {
        }

        /// <summary>
        /// Clone for device configuration.
        /// </summary>
        /// <returns></returns>
        public override DeviceConfiguration Clone() => null;
    }
}
