using Akka.Actor;

using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileDownloadVxWorks200OperationActor" />
    /// </summary>
    public class FileDownloadVxWorks200OperationActor : FileDownloadOperationActor
    {
        #region Private Fields

        /// <summary>
        /// VxWorks200 task name
        /// </summary>
        private const string TaskActorName = "-FileDownloadVxWorks200TftpTaskActor";

        #endregion

        #region Methods

        /// <summary>
        /// Initialize the task actors here
        /// </summary>
        protected override void Initialize()
        {
            // This family runs a single TFTP task. The name is prefixed with the MAC address so
            // that actors for different devices do not collide.
            _TaskActors.Add(GlobalActorsStage.CreateActor<FileDownloadVxWorks200TftpTaskActor>(Context,
                () => new FileDownloadVxWorks200TftpTaskActor(_Operation), _Operation.Device.MacAddress + TaskActorName));
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloadVxWorks200OperationActor"/> class.
        /// </summary>
        public FileDownloadVxWorks200OperationActor()
            : base(TaskExecutionStrategy.Serial)
        {
        }

        #endregion
    }
}
