using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileUploadMspsOperationActor" />
    /// </summary>
    public class FileUploadMspsOperationActor : FileUploadOperationActor
    {
        #region Private fields

        // message to indicate failure of task
        private const string TaskFailureMessage = "Fail";

        // MSPS File Upload Tftp Task Name
        private const string MspsTaskActorName = "-FileUploadMspsTftpTaskActor";

        // VxWorksW File Upload Tftp Task Name
        private const string VxWorksWTaskActorName = "-FileUploadVxWorksWTftpTaskActor";

        // VxWorks300400 File Upload Tftp Task Name
        private const string VxWorks300400TaskActorName = "-FileUploadVxWorks300400TftpTaskActor";

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadMspsOperationActor"/> class.
        /// </summary>
        public FileUploadMspsOperationActor()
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
            // Three family tasks are started in parallel against the same device. The MAC address
            // prefix keeps the child actor names unique per device.
            _TaskActors.Add(
                GlobalActorsStage
                    .CreateActor<FileUploadMspsTftpTaskActor>(Context,
                        () => new FileUploadMspsTftpTaskActor(_Operation),
                        _Operation.Device.MacAddress + MspsTaskActorName));
            _TaskActors.Add(
                GlobalActorsStage
                    .CreateActor<FileUploadVxWorksWTftpTaskActor>(Context,
                        () => new FileUploadVxWorksWTftpTaskActor(_Operation),
                        _Operation.Device.MacAddress + VxWorksWTaskActorName));
            _TaskActors.Add(
                GlobalActorsStage.CreateActor<FileUploadVxWorks300400TftpTaskActor>(Context,
                    () => new FileUploadVxWorks300400TftpTaskActor(_Operation),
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
                // The status is forced to the base class's progress state before it is forwarded.
                deviceStatus.Status.Status = ProgressSatus;

                // Unlike the download variant, any failure is swallowed while task actors exist,
                // even when additional information is present. This is because the non-matching
                // family tasks are expected to fail.
                if (_TaskActors.Count > 0 && deviceStatus.Status.Description.Contains(TaskFailureMessage))
                {
                    return;
                }

                // Statuses that are not failures are forwarded to the parent.
                Context.Parent.Tell(deviceStatus);
            }
        }

        #endregion

        #endregion
    }
}
