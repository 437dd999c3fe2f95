using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileDownloadRosOperationActor" />
    /// </summary>
    public class FileDownloadRosOperationActor : FileDownloadOperationActor
    {
        #region Private Fields

        // ROS file download Sftp task name
        private const string TaskActorName = "-FileDownloadRosSftpTaskActor";

        #endregion

        #region Methods

        /// <summary>
        /// Initialize the task actors here
        /// </summary>
        protected override void Initialize()
        {
            // A single SFTP task runs, so the Serial strategy given in the constructor leaves
            // nothing to order. The MAC address prefix keeps the child name unique per device.
            _TaskActors.Add(
                GlobalActorsStage.CreateActor<FileDownloadRosSftpTaskActor>(Context,
                    () => new FileDownloadRosSftpTaskActor(_Operation), _Operation.Device.MacAddress + TaskActorName));
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloadRosOperationActor"/> class.
        /// </summary>
        public FileDownloadRosOperationActor()
            : base(TaskExecutionStrategy.Serial)
        {
        }

        #endregion
    }
}
