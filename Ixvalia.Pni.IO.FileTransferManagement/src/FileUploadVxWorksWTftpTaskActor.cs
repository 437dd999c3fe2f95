using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileUploadVxWorksWTftpTaskActor" />
    /// </summary>
    public class FileUploadVxWorksWTftpTaskActor : FileUploadTaskActor
    {
        #region Public Fields

        /// <summary>
        /// IO action name
        /// </summary>
        public const string IoActionName = "LoadConfigToDevice_Scalance";

        /// <summary>
        /// Device family name
        /// </summary>
        private const string DeviceFamily = "ScalanceVxWorksW";
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadVxWorksWTftpTaskActor"/> class.
        /// </summary>
        /// <param name="operation">The operation<see cref="DeviceOperation"/></param>
        public FileUploadVxWorksWTftpTaskActor(DeviceOperation operation)
            : base(operation, IoActionName, DeviceFamily)
        {
        }
        #endregion
    }
}
