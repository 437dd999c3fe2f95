using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileUploadVxWorks200TftpTaskActor" />
    /// </summary>
    public class FileUploadVxWorks200TftpTaskActor : FileUploadTaskActor
    {
        #region Public Fields

        /// <summary>
        /// IO action name
        /// </summary>
        public const string IoActionName = "LoadConfigToDevice_Scalance";

        /// <summary>
        /// Device family name
        /// </summary>
        private const string DeviceFamily = "ScalanceVxWorks200";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadVxWorks200TftpTaskActor"/> class.
        /// </summary>
        /// <param name="operation">The operation<see cref="DeviceOperation"/></param>
        public FileUploadVxWorks200TftpTaskActor(DeviceOperation operation)
            : base(operation, IoActionName, DeviceFamily)
        {
        }

        #endregion
    }
}
