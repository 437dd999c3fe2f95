using Akka.Actor;

using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileUploadVxWorks200OperationActor" />
    /// </summary>
    public class FileUploadVxWorks200OperationActor : FileUploadOperationActor
    {
        #region Private Fields

        /// <summary>
        /// VxWorks200 task name
        /// </summary>
        private const string TaskActorName = "-FileUploadVxWorks200TftpTaskActor";

        #endregion

        #region Methods

        /// <summary>
        /// Initialize the task actors here
        /// </summary>
        protected override void Initialize()
        {
            // This family runs a single TFTP task. The name is prefixed with the MAC address so
            // that actors for different devices do not collide.
            _TaskActors.Add(GlobalActorsStage.CreateActor<FileUploadVxWorks200TftpTaskActor>(Context,
                () => new FileUploadVxWorks200TftpTaskActor(_Operation), _Operation.Device.MacAddress + TaskActorName));
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadVxWorks200OperationActor"/> class.
        /// </summary>
        public FileUploadVxWorks200OperationActor()
            : base(TaskExecutionStrategy.Serial)
        {
        }

        #endregion
    }
}
