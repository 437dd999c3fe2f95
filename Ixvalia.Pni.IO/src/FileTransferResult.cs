using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;



namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Result of a file transfer for one device. Its error text comes from FileTransferStatus, not
    /// from a free-form message.
    /// </summary>
    public class FileTransferResult : INetworkActionResultData
    {
        /// <summary>
        /// Gets or sets OperationIdentifier.
        /// </summary>
        public string OperationIdentifier { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether IsSuccessFul
        /// </summary>
        public bool IsSuccessFul { get; set; }

        /// <summary>
        /// Gets or sets the FileTransferStatus
        /// </summary>
        public FileTransferStatus FileTransferStatus { get; set; }

        /// <summary>
        /// Gets or sets the operations identifier
        /// </summary>
        public string OperationsIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the device identifier
        /// </summary>
        public string DeviceIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the status
        /// </summary>
        public NetworkActionStatus Status { get; set; }

        /// <summary>
        /// Gets the error information.
        /// </summary>
        /// <returns>Error information.</returns>
        public string GetErrorInformation()
        {
            // Returns the enum name, so a successful result still gives a non-empty text such as
            // "Success".
            return FileTransferStatus.ToString();
        }
    }
}
