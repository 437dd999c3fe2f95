using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileDownloadMspsTftpTaskActor" />
    /// </summary>
    public class FileDownloadMspsTftpTaskActor : FileDownloadTaskActor
    {
        #region Public Fields

        /// <summary>
        /// IO action name
        /// </summary>
        public const string IoActionName = "SaveFileFromDevice_MSPS";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloadMspsTftpTaskActor"/> class.
        /// </summary>
        /// <param name="operation">The operation<see cref="DeviceOperation"/></param>
        public FileDownloadMspsTftpTaskActor(DeviceOperation operation)
            : base(operation, IoActionName)
        {
        }

        #endregion
    }
}
