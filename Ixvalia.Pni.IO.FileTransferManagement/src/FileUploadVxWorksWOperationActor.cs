using Akka.Actor;

using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileUploadVxWorksWOperationActor" />
    /// </summary>
    public class FileUploadVxWorksWOperationActor : FileUploadOperationActor
    {
        #region Private Fields

        /// <summary>
        /// VxWorksW task name
        /// </summary>
        private const string TaskActorName = "-FileUploadVxWorksWTftpTaskActor";

        #endregion

        #region Methods

        /// <summary>
        /// Initialize the task actors here
        /// </summary>
        protected override void Initialize()
        {
            // This family runs a single TFTP task. The name is prefixed with the MAC address so
            // that actors for different devices do not collide.
            _TaskActors.Add(GlobalActorsStage.CreateActor<FileUploadVxWorksWTftpTaskActor>(Context,
                () => new FileUploadVxWorksWTftpTaskActor(_Operation), _Operation.Device.MacAddress + TaskActorName));
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadVxWorksWOperationActor"/> class.
        /// </summary>
        public FileUploadVxWorksWOperationActor()
            : base(TaskExecutionStrategy.Serial)
        {
        }

        #endregion
    }
}
