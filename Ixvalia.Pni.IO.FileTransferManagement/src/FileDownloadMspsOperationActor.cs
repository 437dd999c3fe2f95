using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileDownloadMspsOperationActor" />
    /// </summary>
    public class FileDownloadMspsOperationActor : FileDownloadOperationActor
    {
        #region Private fields

        // message to indicate failure of task
        private const string TaskFailureMessage = "Fail";

        // MSPS File Download Tftp Task Name
        private const string MspsTaskActorName = "-FileDownloadMspsTftpTaskActor";

        // VxWorksW File Download Tftp Task Name
        private const string VxWorksWTaskActorName = "-FileDownloadVxWorksWTftpTaskActor";

        // VxWorks300400 File Download Tftp Task Name
        private const string VxWorks300400TaskActorName = "-FileDownloadVxWorks300400TftpTaskActor";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloadMspsOperationActor"/> class.
        /// </summary>
        public FileDownloadMspsOperationActor()
            : base(TaskExecutionStrategy.Parallel)
        {
        }

        #endregion

        #region Methods

        #region Abstract Overridden methods

        /// <summary>
        /// Initialize the task actors here
        /// </summary>
        protected override void Initialize()
        {
            // Three task actors are started side by side, one per firmware family, because the
            // base is built with the Parallel strategy. Each name is prefixed with the device MAC
            // address, which keeps the child names distinct when several devices run at once.
            _TaskActors.Add(
                GlobalActorsStage
                    .CreateActor<FileDownloadMspsTftpTaskActor>(Context,
                        () => new FileDownloadMspsTftpTaskActor(_Operation),
                        _Operation.Device.MacAddress + MspsTaskActorName));
            _TaskActors.Add(
                GlobalActorsStage
                    .CreateActor<FileDownloadVxWorksWTftpTaskActor>(Context,
                        () => new FileDownloadVxWorksWTftpTaskActor(_Operation),
                        _Operation.Device.MacAddress + VxWorksWTaskActorName));
            _TaskActors.Add(
                GlobalActorsStage.CreateActor<FileDownloadVxWorks300400TftpTaskActor>(Context,
                    () => new FileDownloadVxWorks300400TftpTaskActor(_Operation),
                    _Operation.Device.MacAddress + VxWorks300400TaskActorName));
        }

        /// <summary>
        /// Handles the device task status.
        /// </summary>
        /// <param name="deviceStatus">The deviceStatus<see cref="DeviceTaskStatus"/></param>
        protected override void HandleDeviceTaskStatus(DeviceTaskStatus deviceStatus)
        {
            // A null status is dropped without being forwarded.
            if (deviceStatus != null)
            {
                // Every forwarded status is rewritten to the wait state, so the parent only ever
                // sees progress from this actor and never a pass or fail.
                deviceStatus.Status.Status = ProgressSatus;

                // A failure that carries no additional information is swallowed while task actors
                // exist. This is because at most one of the parallel family tasks is expected to
                // match the device, and the others fail routinely. A failure that does carry
                // additional information is still passed up.
                if (_TaskActors.Count > 0 && deviceStatus.Status.Description.Contains(TaskFailureMessage) &&
                    string.IsNullOrEmpty(deviceStatus.Status.AdditionalInformation))
                {
                    return;
                }

                // Everything that was not filtered out goes to the parent unchanged, apart from
                // the status rewrite above.
                Context.Parent.Tell(deviceStatus);
            }
        }

        #endregion

        #endregion
    }
}
