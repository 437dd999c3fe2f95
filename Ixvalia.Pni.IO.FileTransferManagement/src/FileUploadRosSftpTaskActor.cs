/*
 * Uploads a list of files to a device over SSH, one file at a time. The first ExecuteInternal call
 * captures the file list and appends credential steps for each extra file. Each result then goes
 * through HandleNetworkActionResult, where SendResponse reports the file's outcome to the parent,
 * advances _CurrentFileIndex and decides whether to stop. On the final result, OnAllTaskComplete
 * reports the overall status, unsubscribes from IO results and stops the actor. The methods share
 * the file index, the current step and the list of per-file statuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Akka.Actor;

using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileUploadRosSftpTaskActor" />
    /// </summary>
    public class FileUploadRosSftpTaskActor : FileUploadTaskActor
    {
        #region Public Fields

        /// <summary>
        /// IO action name
        /// </summary>
        public const string IoActionName = "LoadFilesToDevice_ROS";

        /// <summary>
        /// Device family name
        /// </summary>
        private const string DeviceFamily = "Any";

        /// <summary>
        /// Baad Credentials message 
        /// </summary>
        private const string BadCredentialsError = "Error : Bad Credentials";

        #endregion

        #region Private Fields
        /// <summary>
        /// Index into _FilesToUpload of the file being uploaded; GetNextFileToUpload sets it to -1
        /// once no file remains.
        /// </summary>
        private int _CurrentFileIndex;
        private IList<string> _FilesToUpload;
        private static object _FileUploadRosOperationLockObject;
        /// <summary>
        /// Last step passed to the ExecuteInternal override; it is NotInitialized until the first
        /// call, and that state is what triggers OnUploadStart.
        /// </summary>
        private IOTaskStepType _CurrentTaskStep;
        /// <summary>
        /// Gets one entry per file that finished with Success or Fail; a failure followed by a
        /// default-credentials retry adds nothing. OnAllTaskComplete checks it for any success.
        /// </summary>
        private IList<NetworkActionStatus> _FileUploadStatus;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUploadRosSftpTaskActor"/> class.
        /// </summary>
        /// <param name="operation">The operation<see cref="DeviceOperation"/></param>
        public FileUploadRosSftpTaskActor(DeviceOperation operation)
            : base(operation, IoActionName, DeviceFamily)
        {
            _CurrentFileIndex = 0;
            _CurrentTaskStep = IOTaskStepType.NotInitialized;
            _FileUploadStatus = new List<NetworkActionStatus>();
            _FileUploadRosOperationLockObject = new object();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Gets the IO action data for the current file
        /// </summary>
        /// <returns>The <see cref="IOActionData"/></returns>

        protected override IOActionData GetIoActionData()
        {
            IOActionData ioData = null;
            var fileUploadData = _Operation.Data as PniFileUpload;
            var device = _Operation.Device;

            // Set current file for the device
            if (fileUploadData != null && device != null)
            {
                // Records the current file for this device, keyed by its MAC address, before the
                // IO data is built from the whole upload data.
                fileUploadData.CurrentRosFile[device.MacAddress] = fileUploadData.FileToUpload[_CurrentFileIndex];
                ioData = new FileUploadIOOperationData(fileUploadData, DeviceFamily, device);
            }

            // Null when the operation data is not a PniFileUpload or there is no device.
            return ioData;
        }


        /// <summary>
        /// Gets the ssh credentials based on type name
        /// </summary>
        /// <param name="actionState"></param>
        protected override SshCredentials GetSshCredentials(IOTaskStepType actionState)
        {
            var sshCredntials = new SshCredentials("admin", "<password>");

            switch (actionState)
            {
                case IOTaskStepType.NonDefaultCredentials:
                    sshCredntials = ActorSystemServices.CredentialsService.GetNonDefaultSshCredentials().Clone();
                    // Uploads use TimeOut 30 under either credential set, set on the object
                    // returned by Clone.
                    sshCredntials.TimeOut = 30;
                    return sshCredntials;

                case IOTaskStepType.DefaultCredentials:
                    sshCredntials = ActorSystemServices.CredentialsService.GetDefaultSshCredentials().Clone();
                    sshCredntials.TimeOut = 30;
                    return sshCredntials;
            }

            return sshCredntials;
        }
        #endregion

        #region Public methods        

        /// <summary>
        /// Executes the next task step
        /// </summary>
        /// <param name="nextStepType">The nextStepType<see cref="IOTaskStepType"/></param>
        protected override void ExecuteInternal(IOTaskStepType nextStepType)
        {
            try
            {
                // Only the first call finds NotInitialized, so the file list is captured and the
                // extra steps appended once. Data without FileToUpload skips this and leaves
                // _FilesToUpload null.
                if (_CurrentTaskStep.Equals(IOTaskStepType.NotInitialized))
                {
                    var fileUploadData = _Operation.Data as PniFileUpload;
                    if (fileUploadData?.FileToUpload != null)
                    {
                        _FilesToUpload = fileUploadData.FileToUpload;
                        OnUploadStart(fileUploadData);
                    }
                }

                // Stored before delegating, so SendResponse can tell which credential set produced
                // the next result.
                _CurrentTaskStep = nextStepType;
                base.ExecuteInternal(nextStepType);
            }
            catch (ArgumentNullException ex)
            {
                // The exception is logged, not rethrown; if it was thrown before the base call,
                // the step is not executed.
                _Log?.ErrorEvent(LogScenarioEvent.TaskStatus, "Error in File Upload with exception: {Exception}", ex);
            }
            
        }

        /// <summary>
        /// Handles the IO action result.
        /// </summary>
        /// <param name="actionResultData">The actionResultData<see cref="IOActionResultData"/></param>
        protected override void HandleNetworkActionResult(INetworkActionResultData actionResultData)
        {
            string filename = string.Empty;
            if (!ShouldHandleNetworkActionResult(actionResultData))
            {
                return;
            }

            // Checked on every handled result, progress ones included, using the current file
            // index and step.
            CheckForValidCredentials(actionResultData, _CurrentFileIndex, _CurrentTaskStep, BadCredentialsError);

            // Progress messages stop here, so only final results advance the step or the file.
            if (actionResultData is IOActionResultData c && c.MessageType == IOMessageType.Progress)
            {
                return;
            }

            // The filename is the part of the current entry before GlobalConstants.ColonSeperator;
            // an entry without the separator reports an empty filename.
            int fileNameEndIndex = _FilesToUpload[_CurrentFileIndex].IndexOf(GlobalConstants.ColonSeperator);
            if (fileNameEndIndex > (-1))
            {
                filename = _FilesToUpload[_CurrentFileIndex].Substring(0, fileNameEndIndex);
            }

            var nextStep = GetNextAvailableStep();

            //Send response for device file management
            var endExecution = SendResponse(actionResultData, filename, ref nextStep);

            if (!endExecution)
            {
                // Calls the base implementation directly rather than this override, which is the
                // only place _CurrentTaskStep is set.
                base.ExecuteInternal(nextStep);
            }
            try
            {
                // Only the result that ends execution builds the final report; an
                // ArgumentNullException from it is logged rather than rethrown.
                if (endExecution)
                {
                    OnAllTaskComplete(actionResultData);
                }
            }
            catch (ArgumentNullException ex)
            {
                _Log?.ErrorEvent(LogScenarioEvent.TaskStatus, "Error in Firmware Update with exception: {Exception}", ex);
            }
            
        }

        /// <summary>
        /// Reports the current file's outcome to the parent and moves to the next file. It returns
        /// true when no step remains, or after a success when no file remains. Example with two
        /// files: a success on file 0 sets the index to 1 and continues; a success on file 1 sets
        /// it to -1 and ends.
        /// </summary>
        private bool SendResponse(INetworkActionResultData actionResultData, string filename, ref IOTaskStepType nextStep)
        {
            bool endExecution = nextStep.Equals(IOTaskStepType.NotInitialized);
            // upload succeeded
            if (actionResultData.Status.Equals(NetworkActionStatus.Success))
            {
                _FileUploadStatus.Add(actionResultData.Status);
                Context.Parent.Tell(new DeviceTaskStatus(_Operation.Device.MacAddress, DeviceStatusType.Success,
                                     TaskNameInternal + "Success", filename, RequireNotificationOnResult));

                _CurrentFileIndex = GetNextFileToUpload();
                // After a success under non-default credentials, when the queued step is not
                // another non-default one, a further step is drawn from GetNextAvailableStep
                // before deciding whether to end.
                if (_CurrentTaskStep.Equals(IOTaskStepType.NonDefaultCredentials) && !nextStep.Equals(IOTaskStepType.NonDefaultCredentials))
                {
                    nextStep = GetNextAvailableStep();
                }

                endExecution = nextStep.Equals(IOTaskStepType.NotInitialized) || _CurrentFileIndex == -1;
            }
            else if (actionResultData.Status.Equals(NetworkActionStatus.Fail))
            {
                // A failure is final for the file unless a default-credentials retry is queued and
                // the current attempt was not already the default one. In that retry case nothing
                // is recorded and the index stays, so the same file is tried again.
                if (!nextStep.Equals(IOTaskStepType.DefaultCredentials) || _CurrentTaskStep.Equals(IOTaskStepType.DefaultCredentials))
                {
                    // upload failed
                    _FileUploadStatus.Add(actionResultData.Status);
                    Context.Parent.Tell(new DeviceTaskStatus(_Operation.Device.MacAddress, DeviceStatusType.Success,
                                    TaskNameInternal + "Fail", filename, RequireNotificationOnResult));

                    _CurrentFileIndex = GetNextFileToUpload();
                }
            }

            // A result that is neither Success nor Fail changes no state and ends execution only
            // when no step was queued.
            return endExecution;
        }

        /// <summary>
        /// Adds the tasks for each file to be uploaded.
        /// </summary>
        private void OnUploadStart(PniFileUpload fileUploadData)
        {
            lock (_FileUploadRosOperationLockObject)
            {
                if (fileUploadData == null)
                {
                    throw new ArgumentNullException();
                }

                AddTasksForFilesToDownload(fileUploadData);
            }
        }

        private void AddTasksForFilesToDownload(PniFileUpload fileUploadData)
        {
            if (fileUploadData == null)
            {
                throw new ArgumentNullException();
            }

            if (fileUploadData.FileToUpload != null && fileUploadData.FileToUpload.Any())
            {
                var nooffiles = fileUploadData.FileToUpload.Count;

                // The loop starts at 1, so steps are appended only for files after the first. With
                // three files and non-default credentials present, four steps are added:
                // non-default, default, non-default, default.
                for (int i = 1; i < nooffiles; i++)
                {
                    if (ActorSystemServices.CredentialsService.HasNonDefaultCredentials)
                    {
                        _ExecutionSteps.Add(IOTaskStepType.NonDefaultCredentials);
                    }
                    _ExecutionSteps.Add(IOTaskStepType.DefaultCredentials);
                }
            }
        }

        /// <summary>
        /// Gets the next file to upload.
        /// </summary>
        /// <returns>The <see cref="int"/>The index of the next file</returns>
        private int GetNextFileToUpload()
        {
            int result = -1;
            // Example: with three files, index 1 yields 2 and index 2 yields -1; a null or empty
            // list also yields -1.
            if (_FilesToUpload != null && _FilesToUpload.Any() && (_FilesToUpload.Count > _CurrentFileIndex + 1))
            {
                result = _CurrentFileIndex + 1;
            }

            return result;
        }

        /// <summary>
        /// Called when all tasks are completed.
        /// </summary>
        private void OnAllTaskComplete(INetworkActionResultData actionResultData)
        {
            string status;
            string message = string.Empty;

            if (actionResultData == null)
            {
                throw new ArgumentNullException();
            }

            // The overall result counts as a success when any file succeeded, even if the last one
            // failed.
            bool hasAnySuccess = _FileUploadStatus.Contains(NetworkActionStatus.Success);

            if (actionResultData.Status.Equals(NetworkActionStatus.Success))
            {
                status = "Success";
            }
            else
            {
                if (hasAnySuccess)
                {
                    status = "Success";
                    // Rebuilt as a successful IOActionResultData that keeps the original
                    // identifiers, data and action name. The casts require the incoming result to
                    // be an IOActionResultData.
                    actionResultData = new IOActionResultData
                    {
                        Status = NetworkActionStatus.Success,
                        OperationsIdentifier = actionResultData.OperationsIdentifier,
                        Data = ((IOActionResultData)actionResultData).Data,
                        DeviceIdentifier = actionResultData.DeviceIdentifier,
                        ActionName = ((IOActionResultData)actionResultData).ActionName,
                    };
                }
                else
                {
                    status = "Fail";
                    // Only when every file failed is error text gathered and passed through
                    // CheckIfValidErrorNotification, which may replace it by ref.
                    message = actionResultData.GetErrorInformation();
                    CheckIfValidErrorNotification(ref message);
                }
            }


            // The parent gets a Complete status and then the result itself. The actor then
            // unsubscribes from device network results and stops itself with a PoisonPill.
            Context.Parent.Tell(new DeviceTaskStatus(_Operation.Device.MacAddress,
                DeviceStatusType.Complete, TaskNameInternal + status, message, RequireNotificationOnResult));
            Context.Parent.Tell(new NetworkActionResult(actionResultData));
            GlobalActorsStage.IOServiceActor.Tell(new UnSubscribeDeviceNetworkResult());
            Self.Tell(PoisonPill.Instance);
        }
        #endregion
    }
}
