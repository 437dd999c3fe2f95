using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileDownloadVxWorks300400TftpTaskActor" />
    /// </summary>
    public class FileDownloadVxWorks300400TftpTaskActor : FileDownloadTaskActor
    {
        #region Public Fields

        /// <summary>
        /// IO action name
        /// </summary>
        public const string IoActionName = "SaveFileFromDevice_Vxworks3XX";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloadVxWorks300400TftpTaskActor"/> class.
        /// </summary>
        /// <param name="operation">The operation<see cref="DeviceOperation"/></param>
        public FileDownloadVxWorks300400TftpTaskActor(DeviceOperation operation)
            : base(operation, IoActionName)
        {
        }

        #endregion
    }
}
