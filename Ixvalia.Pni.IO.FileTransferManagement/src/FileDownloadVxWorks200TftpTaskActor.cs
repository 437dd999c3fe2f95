using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileDownloadVxWorks200TftpTaskActor" />
    /// </summary>
    public class FileDownloadVxWorks200TftpTaskActor : FileDownloadTaskActor
    {
        #region Public Fields

        /// <summary>
        /// IO action name
        /// </summary>
        public const string IoActionName = "SaveFileFromDevice_Vxworks2XX";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloadVxWorks200TftpTaskActor"/> class.
        /// </summary>
        /// <param name="operation">The operation<see cref="DeviceOperation"/></param>
        public FileDownloadVxWorks200TftpTaskActor(DeviceOperation operation)
            : base(operation, IoActionName)
        {
        }

        #endregion
    }
}
