using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileUploadVxWorks300400TftpTaskActor" />
    /// </summary>
    public class FileUploadVxWorks300400TftpTaskActor : FileUploadTaskActor
    {
        #region Public Fields

        /// <summary>
        /// IO action name
        /// </summary>
        public const string IoActionName = "LoadConfigToDevice_Scalance";

        /// <summary>
        /// Device family name
        /// </summary>
        private const string DeviceFamily = "ScalanceVxWorks300400";
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadVxWorks300400TftpTaskActor"/> class.
        /// </summary>
        /// <param name="operation">The operation<see cref="DeviceOperation"/></param>
        public FileUploadVxWorks300400TftpTaskActor(DeviceOperation operation)
            : base(operation, IoActionName, DeviceFamily)
        {
        }
        #endregion
    }
}
