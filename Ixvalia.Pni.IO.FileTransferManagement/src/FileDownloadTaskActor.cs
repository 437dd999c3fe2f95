using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// FileDownloadTaskActor which handles the steps need to be performed when a fileDownload operation is executed
    /// </summary>
    public class FileDownloadTaskActor : DeviceIOOperationTaskActor
    {
        #region Internal fields

        /// <summary>
        /// The name of the taskactor. Required for logging purposes. Should match the name defined in the xml.
        /// </summary>
        public const string TaskName = "FileDownload";
        /// <summary>
        /// Created fresh in OnDownloadStart and passed by ref to the folder helpers, which report
        /// through it whether preparing the target folder succeeded.
        /// </summary>
        private FileTransferResult _TransferResult;

        #endregion

        #region private fields

        /// <summary>
        /// Lock object to sync all the file download operations
        /// </summary>
        private static readonly object _FileDownloadOperationLockObject = new object();
        /// <summary>
        /// Position inside _RosOtherFiles while the RosOtherFiles entry is being transferred. It is
        /// set to -1 once the last of those files is done.
        /// </summary>
        private int _CurrentOtherFileIndex;
        /// <summary>
        /// True while the current entry is RosOtherFiles, so GetNextFileToDownload stays on that
        /// entry until every one of its files has been handled.
        /// </summary>
        private bool OtherFilesDownload;
        private IList<FilesToTransfer> _FilesToDownload;
        private IList<string> _RosOtherFiles;

        #endregion

        #region ctor

        /// <summary>
        /// Creates new instance of the <see cref="FileDownloadTaskActor"/> class
        /// </summary>
        /// <param name="operation">Operation to be performed</param>
        /// <param name="ioActionName">Name of the IoActionName from xml</param>
        protected FileDownloadTaskActor(DeviceOperation operation, string ioActionName) : base(ioActionName, operation)
        {
            // The step starts at Communicate so that the first ExecuteInternal call prepares the
            // paths and adds the per-file steps before any transfer begins.
            TaskNameInternal = TaskName;
            CurrentFileIndex = 0;
            CurrentTaskStep = IOTaskStepType.Communicate;
            _CurrentOtherFileIndex = 0;
            OtherFilesDownload = false;
            // Records one status per handled file. The final outcome only checks whether any entry
            // is Success.
            _FileDownloadResults = new List<NetworkActionStatus>();
        }

        #endregion

        #region Internal members

        /// <summary>
        /// The step the task is currently executing
        /// </summary>
        protected IOTaskStepType CurrentTaskStep { get; private set; }
        /// <summary>
        /// Index into the files-to-download list. GetNextFileToDownload sets it to -1 after the
        /// last file.
        /// </summary>
        protected int CurrentFileIndex { get; set; }
        private IList<NetworkActionStatus> _FileDownloadResults { get; }
        /// <summary>
        /// Executes the file download operation following the step as needed
        /// </summary>
        /// <param name="nextStepType"></param>
        protected override void ExecuteInternal(IOTaskStepType nextStepType)
        {
            try
            {
                // Set-up runs only on the first pass. Later steps reuse the paths and execution
                // steps built here.
                if (CurrentTaskStep.Equals(IOTaskStepType.Communicate))
                {
                    var fileDownloadData = _Operation.Data as PniFileDownload;
                    if (fileDownloadData?.FilesToDownload != null)
                    {
                        _FilesToDownload = fileDownloadData.FilesToDownload;
                        // The list of other files is kept only when that entry is requested.
                        // Otherwise _RosOtherFiles stays null and the other-file branches are
                        // skipped.
                        if (_FilesToDownload.Contains(FilesToTransfer.RosOtherFiles) && fileDownloadData.RosOtherFiles != null)
                        {
                            _RosOtherFiles = fileDownloadData.RosOtherFiles;
                        }
                        OnDownloadStart(fileDownloadData);
                    }
                }

                // The step must be recorded before calling base, because SendResponse later
                // compares the step that just ran with the next one.
                CurrentTaskStep = nextStepType;
                base.ExecuteInternal(nextStepType);
            }
            catch (ArgumentNullException e)
            {
                _Log?.ErrorEvent(LogScenarioEvent.FileDownloadFailed,
                    "Error in FileDownload with exception: {Exception}", e);
            }
        }
        
        /// <summary>
        /// Method that builds IoActionData to be prepared. This method should be overridden to generate
        /// IoActionData as per the requirement of the task. Default implementation returns null
        /// </summary>
        /// <returns></returns>
        protected override IOActionData GetIoActionData()
        {
            IOActionData ret = null;
            var fileDownloadData = _Operation.Data as PniFileDownload;

            if (fileDownloadData != null)
            {
                // CurrentFile must be set before the data object is built, because the parameter
                // builders look up the path for it. With three files and CurrentFileIndex 1, the
                // second entry is used.
                fileDownloadData.CurrentFile = fileDownloadData.FilesToDownload[CurrentFileIndex];
                if (fileDownloadData.CurrentFile.Equals(FilesToTransfer.RosOtherFiles))
                {
                    OtherFilesDownload = true;
                    // This throws if RosOtherFiles is null or shorter than the index, because it
                    // is read from the data and not from the guarded _RosOtherFiles.
                    fileDownloadData.CurrentRosOtherFile = fileDownloadData.RosOtherFiles[_CurrentOtherFileIndex];
                }
                ret = new FileDownloadIOOperationData(fileDownloadData); ;
            }
                return ret;
        }

        /// <summary>
        /// When there is a result available, handles the result data received calls appropriate methods to perform certain steps or continue with the next set of steps
        /// </summary>
        /// <param name="actionResultData">The network response notification</param>
        protected override void HandleNetworkActionResult(INetworkActionResultData actionResultData)
        {
            if (!ShouldHandleNetworkActionResult(actionResultData))
            {
                return;
            }

            // Keep-alive replies carry no transfer result and must not advance the file index or
            // the steps.
            if (actionResultData is IOActionResultData &&
                ((IOActionResultData)actionResultData).MessageType == IOMessageType.PNIKeepAliveReply)
            {
                return;
            }
            var nextStep = GetNextAvailableStep();
            // SendResponse may replace nextStep and moves CurrentFileIndex forward. It returns
            // true when nothing is left to transfer.
            var isDownloadFinished = SendResponse(actionResultData, ref nextStep);
            if (!isDownloadFinished)
            {
                // More files remain, so the next step runs and the final notification is skipped.
                ExecuteInternal(nextStep);
            }
            try
            {
                if (!isDownloadFinished) return;
                OnDownloadComplete(actionResultData);
                OnAllTaskComplete(actionResultData);
            }
            catch (ArgumentNullException e)
            {
                _Log?.ErrorEvent(LogScenarioEvent.FileDownloadFailed, "Error in FileDownload with exception: {Exception}", e);
            }
        }

        /// <summary>
        /// Send the response to the notified actors whether the operation is success or fail
        /// </summary>
        /// <param name="actionResultData">The action result data to be sent</param>
        /// <param name="nextStep">The next step</param>
        /// <returns></returns>
        private bool SendResponse(INetworkActionResultData actionResultData, ref IOTaskStepType nextStep)
        {
            // Reads the index before it is advanced, so the progress message names the file this
            // result belongs to.
            string fileName = _FilesToDownload[CurrentFileIndex].ToString();
            if (_FilesToDownload[CurrentFileIndex].Equals(FilesToTransfer.RosOtherFiles))
            {
                fileName = _RosOtherFiles[_CurrentOtherFileIndex];
            }
            var isDownloadFinished = nextStep.Equals(IOTaskStepType.Completed);
            if (actionResultData.Status.Equals(NetworkActionStatus.Success))
            {
                _FileDownloadResults.Add(actionResultData.Status);
                Context.Parent.Tell(new DeviceTaskStatus(_Operation.Device.MacAddress,
                    DeviceStatusType.Progress,
                    TaskNameInternal + "Success", fileName,
                    RequireNotificationOnResult));
                CurrentFileIndex = GetNextFileToDownload();
                // On a successful credentials step that is followed by a different step, the next
                // step is fetched again so the transfer step after it is not skipped.
                if (CurrentTaskStep.Equals(IOTaskStepType.UpdateLoginCredentials) &&
                    !nextStep.Equals(IOTaskStepType.UpdateLoginCredentials))
                {
                    nextStep = GetNextAvailableStep();
                }
                // A CurrentFileIndex of -1 means the last file was handled, so completion also
                // ends the task even when steps remain.
                isDownloadFinished = nextStep.Equals(IOTaskStepType.Completed) || CurrentFileIndex == -1;
            }
            else if (actionResultData.Status.Equals(NetworkActionStatus.Failure))
            {
                // A failure reported before EndHandling has run is not counted or reported. The
                // file is counted once, when its EndHandling result arrives.
                if (!nextStep.Equals(IOTaskStepType.EndHandling) ||
                    CurrentTaskStep.Equals(IOTaskStepType.EndHandling))
                {
                    _FileDownloadResults.Add(actionResultData.Status);
                    Context.Parent.Tell(new DeviceTaskStatus(_Operation.Device.MacAddress,
                        DeviceStatusType.Progress,
                        TaskNameInternal + "Fail", fileName,
                        RequireNotificationOnResult));
                    CurrentFileIndex = GetNextFileToDownload();
                }
            }
            return isDownloadFinished;
        }

        /// <summary>
        /// Executes when a file download operation starts. Calls appropriate method needed for the corresponding transfer protocol
        /// </summary>
        /// <param name="fileDownloadData"></param>
        private void OnDownloadStart(PniFileDownload fileDownloadData)
        {
            // The lock is static, so it is shared by every download actor in the process and
            // serialises folder creation and path generation on the shared store.
            lock (_FileDownloadOperationLockObject)
            {
                if (fileDownloadData == null)
                {
                    throw new ArgumentNullException();
                }

                // Extra steps are added before any path is prepared, so the step list covers every
                // file even if folder creation later fails.
                AddTasksForFilesToDownload(fileDownloadData);
                _TransferResult = new FileTransferResult();
                if (fileDownloadData.ServerProtocol.Equals(PniFileTransferProtocol.Tftp))
                {
                    if (fileDownloadData.ServerType.Equals(PniFileTransferServerType.Internal))
                    {
                        OnInternalTftpDownloadStart(fileDownloadData);
                    }
                    else
                    {
                        OnExternalTftpDownloadStart(fileDownloadData);
                    }
                }
                else if (fileDownloadData.ServerProtocol.Equals(PniFileTransferProtocol.Sftp))
                {
                    OnSftpDownloadStart(fileDownloadData);
                }
            }
        }

        /// <summary>
        /// Executesw when a file download operation succeeds. It calls appropriate methods when the operation is successful
        /// </summary>
        /// <param name="fileDownloadData"></param>
        private void OnDownloadSuccess(PniFileDownload fileDownloadData)
        {
            if (fileDownloadData == null)
            {
                throw new ArgumentNullException();
            }

            // Only an internal TFTP server downloads into a temporary folder, so the other server
            // types have nothing to move here.
            if (!fileDownloadData.ServerProtocol.Equals(PniFileTransferProtocol.Tftp))
            {
                return;
            }
            if (!fileDownloadData.ServerType.Equals(PniFileTransferServerType.Internal))
            {
                return;
            }

            lock (_FileDownloadOperationLockObject)
            {
                if (string.IsNullOrEmpty(fileDownloadData.DownloadFolderPath))
                {
                    return;
                }

                if (fileDownloadData.IsSubFolderNeeded)
                {
                    // Every file is moved into the renamed folder under its own file name. For a
                    // stored path of x\\tmp\\a.cfg and a folder f, the new path is f\\a.cfg.
                    var folderName = FileTransferUtility.RenameFolder(fileDownloadData);
                    if (!string.IsNullOrEmpty(folderName) && fileDownloadData.DownloadFilePaths.Count > 0)
                    {
                        foreach (var fileType in fileDownloadData.DownloadFilePaths.Keys.ToList())
                        {
                            var path = folderName +
                                       Path.DirectorySeparatorChar +
                                       Path.GetFileName(fileDownloadData.DownloadFilePaths[fileType]);
                            fileDownloadData.DownloadFilePaths[fileType] = FileTransferUtility.MoveOrRenameFile(fileDownloadData, path, fileType);

                        }
                    }
                }
                else
                {
                    // Files are moved out of the temporary folder before it is deleted. Reversing
                    // these two steps would delete the downloads.
                    foreach (var fileType in fileDownloadData.DownloadFilePaths.Keys.ToList())
                    {
                        fileDownloadData.DownloadFilePaths[fileType] = FileTransferUtility.MoveOrRenameFile(fileDownloadData, fileDownloadData.DownloadFilePaths[fileType], fileType);
                    }
                    FileTransferUtility.DeleteFolder(fileDownloadData.DownloadFolderPath);
                }

            }
        }

        /// <summary>
        /// Executes when a file download operation fails. Calls appropriate methods when the operation fails
        /// </summary>
        /// <param name="fileDownloadData"></param>
        private void OnDownloadFailure(PniFileDownload fileDownloadData)
        {
            if (fileDownloadData == null)
            {
                throw new ArgumentNullException();
            }

            // Only modes that created their own folder have a folder removed on failure.
            if ((fileDownloadData.ServerProtocol.Equals(PniFileTransferProtocol.Tftp) &&
                 fileDownloadData.ServerType.Equals(PniFileTransferServerType.Internal))
                || (fileDownloadData.ServerProtocol.Equals(PniFileTransferProtocol.Sftp) &&
                    fileDownloadData.IsSubFolderNeeded))
            {
                if (!string.IsNullOrEmpty(fileDownloadData.DownloadFolderPath))
                {
                    lock (_FileDownloadOperationLockObject)
                    {
                        FileTransferUtility.DeleteFolder(fileDownloadData.DownloadFolderPath);
                    }
                }
            }
            // Step the device family down one level: ScalanceMsps becomes Scalance_S, and
            // Scalance_S becomes Scalance_X. The operation is then rebuilt so that later steps see
            // the changed data.
            if (fileDownloadData.Device.DeviceFamily.Equals(DeviceFamily.ScalanceMsps))
            {
                fileDownloadData.Device.DeviceFamily = DeviceFamily.Scalance_S;
            }
            else
                if (fileDownloadData.Device.DeviceFamily.Equals(DeviceFamily.Scalance_S))
                {
                    fileDownloadData.Device.DeviceFamily = DeviceFamily.Scalance_X;
                }
            _Operation = new DeviceOperation(_Operation.Device, _Operation.OperationType,
                _Operation.OperationName, fileDownloadData,
                _Operation.OperationIdentifier);
        }

       /// <summary>
        /// Called when ServerType and transfer protocol is internal TFTP. Generates a temporary folder and generates a path for all files present in files to download list inside the folder
        /// </summary>
        private void OnInternalTftpDownloadStart(PniFileDownload fileDownloadData)
        {
            if (fileDownloadData == null)
            {
                throw new ArgumentNullException();
            }

            // CreateUniqueFolder reports failure through _TransferResult. In that case no path is
            // set, and later lookups of DownloadFilePaths will find no entry.
            var tmpFolder = FileTransferUtility.CreateUniqueFolder(fileDownloadData.FilePathToStore, ref _TransferResult);
            if (!_TransferResult.IsSuccessFul || string.IsNullOrEmpty(tmpFolder))
            {
                return;
            }
            fileDownloadData.DownloadFolderPath = tmpFolder;
            // Generate file name and download path for all files to be downloaded
            fileDownloadData.FilesToDownload.ToList().ForEach(fileType =>
            {
                var tempFileName = FileTransferUtility.GenerateTemporaryFilename(fileDownloadData.Device.DeviceFamily, fileType, fileDownloadData.Device.DeviceSubFamily);
                var tmpFilePath = tmpFolder + Path.DirectorySeparatorChar + tempFileName;
                if (!string.IsNullOrEmpty(tmpFilePath))
                {
                    // An entry is overwritten rather than added, so a repeated file type or a
                    // leftover entry does not throw.
                    if (!fileDownloadData.DownloadFilePaths.ContainsKey(fileType))
                    {
                        fileDownloadData.DownloadFilePaths.Add(fileType, tmpFilePath);
                    }
                    else
                    {
                        fileDownloadData.DownloadFilePaths[fileType] = tmpFilePath;
                    }
                }
            });
        }

        /// <summary>
        /// Generates a path for all files to be downloaded as per user-input provided filepath
        /// </summary>
        /// <param name="fileDownloadData"></param>
        private void OnExternalTftpDownloadStart(PniFileDownload fileDownloadData)
        {
            if (fileDownloadData == null)
            {
                throw new ArgumentNullException();
            }
            // A null store path becomes an empty folder path, so later IsNullOrEmpty checks treat
            // it as not set.
            if (fileDownloadData.FilePathToStore == null)
            {
                fileDownloadData.DownloadFolderPath = string.Empty;
            }
            else
            {
                fileDownloadData.DownloadFolderPath = fileDownloadData.FilePathToStore;
            }

            fileDownloadData.FilesToDownload.ToList().ForEach(fileType =>
            {
                var filePath = FileTransferUtility.GenerateExternalFilePath(fileDownloadData, fileType);
                // The second test only passes when filePath and DownloadFolderPath are both empty,
                // so an empty path can still be stored.
                if (!string.IsNullOrEmpty(filePath) || filePath == fileDownloadData.DownloadFolderPath)
                {
                    if (!fileDownloadData.DownloadFilePaths.ContainsKey(fileType))
                    {
                        fileDownloadData.DownloadFilePaths.Add(fileType, filePath);
                    }
                    else
                    {
                        fileDownloadData.DownloadFilePaths[fileType] = filePath;
                    }
                }
            });
        }

        /// <summary>
        /// Generates a path for all files to be downloaded as per user-input provided filepath
        /// </summary>
        /// <param name="fileDownloadData"></param>
        private void OnSftpDownloadStart(PniFileDownload fileDownloadData)
        {
            if (fileDownloadData == null)
            {
                throw new ArgumentNullException();
            }

            // Without a store path no folder or file paths are produced, and the SFTP parameter
            // lookup for the current file will then fail.
            if (string.IsNullOrEmpty(fileDownloadData.FilePathToStore)) return;
            var tmpFolder = FileTransferUtility.GenerateFolderPath(fileDownloadData, ref _TransferResult);
            if (string.IsNullOrEmpty(tmpFolder) || !_TransferResult.IsSuccessFul) return;

            fileDownloadData.DownloadFolderPath = tmpFolder;
            // Generate file name and download path for all files to be downloaded
            fileDownloadData.FilesToDownload.ToList().ForEach(fileType =>
            {
                // RosOtherFiles has no fixed file name. Its paths are built separately into
                // RosOtherFilePaths, keyed by file name.
                if (!fileType.Equals(FilesToTransfer.RosOtherFiles))
                {
                    var tmpFilePath = FileTransferUtility.GenerateFilePath(fileDownloadData, fileType, tmpFolder);
                    if (!string.IsNullOrEmpty(tmpFilePath))
                    {
                        // Add throws on a duplicate key, unlike the TFTP branches, which
                        // overwrite.
                        fileDownloadData.DownloadFilePaths.Add(fileType, tmpFilePath);
                    }
                }
            });

            if (fileDownloadData.FilesToDownload.Contains(FilesToTransfer.RosOtherFiles))
            {
                var tmpFilePaths = FileTransferUtility.GenerateOtherFilePaths(fileDownloadData, tmpFolder);
                if (tmpFilePaths != null)
                {
                    fileDownloadData.RosOtherFilePaths = tmpFilePaths;
                }
            }
        }

        /// <summary>
        /// Adds the required tasks, needed for ros systems with new authentication, depending upon the list of files to transfer
        /// </summary>
        /// <param name="fileDownloadData">TFTP parameters to check the list of files to transfer</param>
        private void AddTasksForFilesToDownload(PniFileDownload fileDownloadData)
        {
            if (fileDownloadData == null)
            {
                throw new ArgumentNullException();
            }

            if (fileDownloadData.FilesToDownload == null || !fileDownloadData.FilesToDownload.Any())
                return;

            var filesCount = fileDownloadData.FilesToDownload.Count;

            // The loop starts at 1 because the first file is covered by the steps already in the
            // list. Each later file adds an optional credentials step plus an EndHandling step.
            // With three plain files and non-default credentials, four steps are added.
            for (var i = 1; i < filesCount; i++)
            {
                //Execute (UpdateLoginNameAndPassword + EndHandling) tasks for all files except RosOtherFiles
                if (fileDownloadData.FilesToDownload[i] != FilesToTransfer.RosOtherFiles)
                {
                    if (ActorSystemServices.CredentialsService.HasNonDefaultCredentials)
                    {
                        _ExecutionSteps.Add(IOTaskStepType.UpdateLoginCredentials);
                    }
                    _ExecutionSteps.Add(IOTaskStepType.EndHandling);
                }
            }
            //Execute tasks for RosOtherFiles(Devices without NewAuthentication needs NameAndPassword to be updated for this file explicitly as no mapping is available for this file in Ros equipment profile)
            AddTasksForOtherFiles(fileDownloadData);
        }

        /// <summary>
        /// Adds the required tasks, needed for ros systems with new authentication, depending upon the list of files to transfer
        /// </summary>
        /// <param name="fileDownloadData">TFTP parameters to check the list of files to transfer</param>
        private void AddTasksForOtherFiles(PniFileDownload fileDownloadData)
        {
            // Each other file adds its own steps. If RosOtherFiles is the first entry, its first
            // file already has steps, so counting starts at 1. Two other files at position 0 add
            // one set of steps, and at a later position they add two.
            var _Index = 0;
            if (fileDownloadData == null)
            {
                throw new ArgumentNullException();
            }
            //Execute tasks for RosOtherFiles(Devices without NewAuthentication needs NameAndPassword to be updated for this file explicitly as no mapping is available for this file in Ros equipment profile)
            if (fileDownloadData.FilesToDownload == null || !fileDownloadData.FilesToDownload.Any())
                return;
            var otherFileIndex = fileDownloadData.FilesToDownload.IndexOf(FilesToTransfer.RosOtherFiles);
            if (otherFileIndex < 0)
            {
                return;
            }
            if (otherFileIndex == 0)
            {
                _Index = 1;
            }
            // This throws if RosOtherFiles is null even though the entry is listed.
            while (_Index < fileDownloadData.RosOtherFiles.Count)
            {
                if (ActorSystemServices.CredentialsService.HasNonDefaultCredentials)
                {
                    _ExecutionSteps.Add(IOTaskStepType.UpdateLoginCredentials);
                }
                _ExecutionSteps.Add(IOTaskStepType.EndHandling);
                _Index++;
            }
        }
        /// <summary>
        /// Gets the next file to download
        /// </summary>
        /// <returns>
        /// filesToDownload.IndexOf(CurrentFile)+1 - If CurrentFile is not the last file in the files to download list. 
        /// -1 - If CurrentFile is last file in the files to download list.
        /// </returns>
        private int GetNextFileToDownload()
        {
            var nextIndex = -1;
            if (OtherFilesDownload)
            {
                // The task stays on the RosOtherFiles entry and moves to its next file. The same
                // CurrentFileIndex is returned so the list entry does not change.
                if (_RosOtherFiles != null && _RosOtherFiles.Any() && _RosOtherFiles.Count > _CurrentOtherFileIndex + 1)
                {
                    _CurrentOtherFileIndex++;
                    return CurrentFileIndex;
                }
                else
                {
                    // The other files are finished, so the method falls through to the next list
                    // entry.
                    _CurrentOtherFileIndex = -1;
                    OtherFilesDownload = false;
                }
            }
            if (_FilesToDownload != null && _FilesToDownload.Any() && _FilesToDownload.Count > CurrentFileIndex + 1)
            {
                nextIndex = CurrentFileIndex + 1;
            }
            return nextIndex;
        }

        /// <summary>
        /// Call for on Download complete. This function will complete the file download process and reset the device family to normal
        /// if Scalance MSPS series
        /// </summary>
        /// <param name="actionResultData">The result from the file download action</param>
        private void OnDownloadComplete(INetworkActionResultData actionResultData)
        {
            bool hasAnySuccess = false;
            if (actionResultData == null)
            {
                throw new ArgumentNullException();
            }
            // True when at least one file succeeded. That case is handled as success and leads to
            // OnDownloadSuccess.
            hasAnySuccess = _FileDownloadResults.Contains(NetworkActionStatus.Success);
            if (_Operation.Data != null)
            {
                // The as cast gives null for other data types. The property reads below then throw
                // NullReferenceException, which the catch here does not handle.
                var fileDownloadData = _Operation.Data as PniFileDownload;

                try
                {
                    #region File download

                    if (fileDownloadData.ServerType.Equals(PniFileTransferServerType.Internal) ||
                    fileDownloadData.Device.DeviceFamily.Equals(DeviceFamily.NornedexROS))
                    {
                        if (hasAnySuccess)
                        {
                            OnDownloadSuccess(fileDownloadData);
                        }
                        else
                        {
                            OnDownloadFailure(fileDownloadData);
                        }
                    }
                    else
                    {
                        UpdateDeviceFamily(fileDownloadData, hasAnySuccess);
                    }

                    #endregion
                }
                catch (ArgumentNullException e)
                {
                    _Log?.ErrorEvent(LogScenarioEvent.FileDownloadFailed, "Error in File Download with exception: {Exception}", e);
                }
            }
        }

        /// <summary>
        /// Updates Device Family of Device based on FileTransfer success or Failure
        /// </summary>
        /// <param name="fileDownloadData"></param>
        /// <param name="hasAnySuccess"></param>
        private void UpdateDeviceFamily(PniFileDownload fileDownloadData, bool hasAnySuccess)
        {
            // The flag is false only when no file succeeded. The device family is then stepped
            // down the same way as in OnDownloadFailure. It is only called on paths where
            // OnDownloadFailure did not run.
            if (hasAnySuccess == false)
            {
                // This matches by the enum name text, not by the enum value as elsewhere.
                if (fileDownloadData.Device.DeviceFamily.ToString().Contains("ScalanceMsps"))
                {
                    fileDownloadData.Device.DeviceFamily = DeviceFamily.Scalance_S;
                }
                else
                if (fileDownloadData.Device.DeviceFamily.Equals(DeviceFamily.Scalance_S))
                {
                    fileDownloadData.Device.DeviceFamily = DeviceFamily.Scalance_X;
                }
                _Operation = new DeviceOperation(_Operation.Device, _Operation.OperationType,
                _Operation.OperationName, fileDownloadData,
                _Operation.OperationIdentifier);
            }
        }

        /// <summary>
        /// Called when all task are complete
        /// </summary>
        /// <param name="actionResultData">The result from the file download action</param>
        private void OnAllTaskComplete(INetworkActionResultData actionResultData)
        {
            var taskStatus = string.Empty;
            var errorInfo = string.Empty;
            if (actionResultData == null)
            {
                throw new ArgumentNullException();
            }
            bool hasAnySuccess = false;
            // As in OnDownloadComplete, this is true when any file succeeded.
            hasAnySuccess = _FileDownloadResults.Contains(NetworkActionStatus.Success);

            #region Evaluation of DeviceTask success/ failure notification
            if (actionResultData.Status.Equals(NetworkActionStatus.Success))
            {
                taskStatus = "Success";
            }
            else if (hasAnySuccess)
            {
                taskStatus = "Success";
                // A partial success is reported upward as a plain Success result, so the parent
                // does not treat the operation as failed.
                actionResultData = new IOActionResultData()
                {
                    Status = NetworkActionStatus.Success,
                    OperationsIdentifier = actionResultData.OperationsIdentifier,
                    Data = (actionResultData as IOActionResultData)?.Data,
                    DeviceIdentifier = actionResultData.DeviceIdentifier,
                    ActionName = (actionResultData as IOActionResultData)?.ActionName
                };
            }
            else
            {
                taskStatus = "Fail";
                if (_Operation != null && _Operation.Device != null)
                {
                    if (_Operation.Device.Family.Equals(DeviceFamily.NornedexROS))
                    {
                        errorInfo = actionResultData.GetErrorInformation();
                        CheckIfValidErrorNotification(ref errorInfo);
                        // Only error texts that parse as a FirmwareUpdateStatus name are passed
                        // on. Anything else is cleared.
                        if (!Enum.TryParse(typeof(FirmwareUpdateStatus), errorInfo, out object validFirmwareUpdateStatus))
                        {
                            // Setting error information as null. This will ensure that "Operation Error" will displayed as error message.
                            errorInfo = string.Empty;
                        }
                    }
                }
            }
            #endregion
            // This is always sent with DeviceStatusType.Succeded. Success or failure is carried in
            // the task name suffix.
            Context.Parent.Tell(new DeviceTaskStatus(_Operation.Device.MacAddress,
                    DeviceStatusType.Succeded,
                    TaskNameInternal + taskStatus, errorInfo, RequireNotificationOnResult));
            Context.Parent.Tell(new NetworkActionResult(actionResultData));
            // The actor unsubscribes from results before stopping, so later results are not sent
            // to a dead actor.
            GlobalActorsStage.IOServiceActor.Tell(new UnSubscribeDeviceNetworkResult());
            Self.Tell(PoisonPill.Instance);
        }
        #endregion
    }
}
