using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileUploadMspsTftpTaskActor" />
    /// </summary>
    public class FileUploadMspsTftpTaskActor : FileUploadTaskActor
    {
        #region Public Fields

        /// <summary>
        /// IO action name
        /// </summary>
        public const string IoActionName = "LoadConfigToDevice_Scalance";

        /// <summary>
        /// Device family name
        /// </summary>
        private const string DeviceFamily = "ScalanceMsps";

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadMspsTftpTaskActor"/> class.
        /// </summary>
        /// <param name="operation">The operation<see cref="DeviceOperation"/></param>
        public FileUploadMspsTftpTaskActor(DeviceOperation operation)
            : base(operation, IoActionName, DeviceFamily)
        {
        }
        #endregion
    }
}
