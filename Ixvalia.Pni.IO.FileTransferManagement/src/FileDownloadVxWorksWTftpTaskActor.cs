using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileDownloadVxWorksWTftpTaskActor" />
    /// </summary>
    public class FileDownloadVxWorksWTftpTaskActor : FileDownloadTaskActor
    {
        #region Public Fields

        /// <summary>
        /// IO action name
        /// </summary>
        public const string IoActionName = "SaveFileFromDevice_VxworksW";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloadVxWorksWTftpTaskActor"/> class.
        /// </summary>
        /// <param name="operation">The operation<see cref="DeviceOperation"/></param>
        public FileDownloadVxWorksWTftpTaskActor(DeviceOperation operation)
            : base(operation, IoActionName)
        {
        }

        #endregion
    }
}
