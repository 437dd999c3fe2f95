using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileUploadRosOperationActor" />
    /// </summary>
    public class FileUploadRosOperationActor : FileUploadOperationActor
    {
		#region Private Fields

		// ROS file upload task name
        private const string NorneDexRosTaskActorName = "-FileUploadNorneDexRosTftpTaskActor";
		#endregion

        #region Methods

        /// <summary>
        /// Initialize the task actors here
        /// </summary>
        protected override void Initialize()
        {
            // There is one SFTP task, which uploads every file in turn. The constant's name
            // differs from the actor type, but the MAC address prefix still keeps the actor name
            // unique per device.
            _TaskActors.Add(
                GlobalActorsStage.CreateActor<FileUploadRosSftpTaskActor>(Context, () => new FileUploadRosSftpTaskActor(_Operation), _Operation.Device.MacAddress + NorneDexRosTaskActorName));
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadRosOperationActor"/> class.
        /// </summary>
        public FileUploadRosOperationActor()
            : base(TaskExecutionStrategy.Serial)
        {
        }

        #endregion
    }
}
