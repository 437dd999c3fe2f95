using Akka.Actor;

using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileDownloadVxWorksWOperationActor" />
    /// </summary>
    public class FileDownloadVxWorksWOperationActor : FileDownloadOperationActor
    {
        #region Private Fields

        /// <summary>
        /// VxWorksW task name
        /// </summary>
        private const string TaskActorName = "-FileDownloadVxWorksWTftpTaskActor";

        #endregion

        #region Methods

        /// <summary>
        /// Initialize the task actors here
        /// </summary>
        protected override void Initialize()
        {
            // This family runs a single TFTP task. The name is prefixed with the MAC address so
            // that actors for different devices do not collide.
            _TaskActors.Add(GlobalActorsStage.CreateActor<FileDownloadVxWorksWTftpTaskActor>(Context,
                () => new FileDownloadVxWorksWTftpTaskActor(_Operation), _Operation.Device.MacAddress + TaskActorName));
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloadVxWorksWOperationActor"/> class.
        /// </summary>
        public FileDownloadVxWorksWOperationActor()
            : base(TaskExecutionStrategy.Serial)
        {
        }

        #endregion
    }
}
