using System;
using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.ActorSystem;

using System.Linq;
using System.Collections.Generic;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	/// <summary>
	/// Uploads several firmware files over SFTP one at a time, optionally logging in with
	/// non-default credentials first, and reports the combined result when the last step ends.
	/// </summary>
	public class FirmwareUpdateRosSftpTaskActor : FirmwareUpdateTaskActor
	{
		#region Fields

		// Firmware update - apply the firmware downloaded from the server to the device
		public const string IoActionName = "LoadFirmwareToDevice_6";
		// Constant to check for error message in response
		private const string BadCredentialsError = "Error : Bad Credentials";
		// index to start taken in Firmware ros Operation Actor
		private int _CurrentFileIndex;
		// List to set with the assigned files in firmware data
		private IList<string> _FirmwareFiles;
		// lock object for the firmware update operation
		private static object _FirmwareUpdateRosOperationLockObject;
		// task step record the type of step
		private IOTaskStepType _CurrentTaskStep;

		private IList<NetworkActionStatus> _FileUploadStatus;

		#endregion

		#region Constructor
		public FirmwareUpdateRosSftpTaskActor(DeviceOperation operation)
			: base(operation, IoActionName)
		{
			// Starts at the first file; Setup marks that the file list has not been captured yet.
			_CurrentFileIndex = 0;
			_CurrentTaskStep = IOTaskStepType.Setup;
			_FileUploadStatus = new List<NetworkActionStatus>();
			// This static lock object is replaced each time a task actor is constructed.
			_FirmwareUpdateRosOperationLockObject = new object();
		}
		#endregion

		/// <summary>
		/// Get IO Action data type for the IO operation
		/// </summary>
		/// <returns></returns>
		protected override IOActionData GetIoActionData()
		{
			IOActionData content = null;

			// Returns null content when the data is not a PniFirmwareUpdate or the device is
			// missing.
			PniFirmwareUpdate firmwareUpdate = _Operation.Data as PniFirmwareUpdate;

			// get device details 
			IDevice device = _Operation.Device;

			if (firmwareUpdate != null && device != null)
			{
				// setting the current file 
				firmwareUpdate.CurrentFile[device.MacAddress] = firmwareUpdate.FirmwareFiles[_CurrentFileIndex];

				content = new FirmwareUpdateIOOperationData(firmwareUpdate, device);
			}

			return content;
		}

		/// <summary>
		/// Return the credentials based on action state
		/// Initial state, the device try to access through non default ssh credetanisl, ixvalia service
		/// Final sate, during startup state, device try to access through the configured ssh credentials by the user from GUI or default user name and password
		/// TimeOut value:: 30
		/// </summary>
		/// <param name="actionState"></param>
		/// <returns></returns>
		protected override SshCredentials GetSshCredentials(
			IOTaskStepType actionState)
		{
			// These values apply to every step except Login and CleanUp.
			var sshCredentials = new SshCredentials("admin", "admin");

			switch (actionState)
			{
				case IOTaskStepType.Login:
					// Initial state, the device try to access through non default ssh credetanisl, ixvalia service
					sshCredentials = ActorSystemServices.CredentialsService.GetNonDefaultSshCredentials().Clone();
					// The timeout is set on the clone, not on the object the credentials service
					// returned.
					sshCredentials.TimeOut = 30;
					break;
				case IOTaskStepType.CleanUp:
					// Final sate, during startup state, device try to access through the configured ssh credentials by the user from GUI or default user name and password
					sshCredentials = ActorSystemServices.CredentialsService.GetDefaultSshCredentials().Clone();
					sshCredentials.TimeOut = 30;
					break;
			}

			return sshCredentials;
		}

		/// <summary>
		/// Execution of each task will be doen wit the help of result 
		/// Calling the base class execution method based through Akka
		/// </summary>
		/// <param name="nextStepType"></param>
		protected override void ExecuteInternal(
			IOTaskStepType nextStepType)
		{
			try
			{
				// Only the first call, while the step is still Setup, captures the file list and
				// appends the steps for the other files.
				if (_CurrentTaskStep.Equals(IOTaskStepType.Setup))
				{
					var firmwareUpdateData = _Operation.Data as PniFirmwareUpdate;

					// storing the firmware files in this Actor for task execution
					if (firmwareUpdateData?.FirmwareFiles != null)
					{
						_FirmwareFiles = firmwareUpdateData.FirmwareFiles;

						// if any changes required when execution of task begin, following method can be modofied
						OnUpdateStart(firmwareUpdateData);
					}
				}

				//current step for the Task will be stored here
				_CurrentTaskStep = nextStepType;

				// calling base implementation in a generic way for task stepwise execution
				// based on this result IO Message will be handle and send IO Action will be triggered
				// following methods will be called
				// protected override void HandleNetworkActionResult(INetworkActionResultData actionResultData)
				// protected override void HandleNetworkActionResultForIOActionData(INetworkActionResultData actionResultData, IOActionData ioActionData)
				base.ExecuteInternal(nextStepType);
			}
			catch (ArgumentNullException exception)
			{
				// log the exception here
				_Log?.ErrorEvent(LogScenarioEvent.Unknown, "Error in Firmware Update with exception: {Exception}", exception);
			}
		}

		/// <summary>
		/// Handle the result for each action message based on the type of action and its status
		/// Check for valid credentials first
		/// Data recived in 3 ways from device
		/// If IOMessageType is NotificationResult, we notify the progress percentage
		/// If IOMessageType is RequestResult, there are 2 possiblities
		///				1) success ::  setting the status and send the response
		///				2) Fail  :: What needs to be done => setting the status as error, setting next step accordingly and handle the response
		/// </summary>
		/// <param name="actionResultData"></param>
		protected override void HandleNetworkActionResult(INetworkActionResultData actionResultData)
		{
			// getting file name before triggering next execution
			string fileName = string.Empty;
			// Results the base does not accept are ignored before any file state changes.
			if (!ShouldHandleNetworkActionResult(actionResultData))
			{
				return;
			}
			CheckForValidCredentials(actionResultData, _CurrentFileIndex, _CurrentTaskStep, BadCredentialsError);

			// remove the version number from the file name to store the status in FailedFileList
			int DotIndex = _FirmwareFiles[_CurrentFileIndex].IndexOf(":");
			if (DotIndex > -1)
			{
				fileName = _FirmwareFiles[_CurrentFileIndex].Substring(0, DotIndex);
			}

			var ioActionResultData = actionResultData as IOActionResultData;
			// Progress notifications only report a percentage; they never advance the step or the
			// file index.
			if (ioActionResultData != null && ioActionResultData.MessageType == IOMessageType.NotificationResult)
			{
				// for each file upload progress notificaion, notify the mediator
				Context.Parent.Tell(
					new DeviceTaskStatus(
						_Operation.Device.MacAddress,
						DeviceStatusType.NoStatus,
						FirmwareUpdateStatus.Progress.ToString(),
						fileName + ":" + ioActionResultData.ProgressPercentage,
						RequireNotificationOnResult));
				return;
			}

			var nextStep = GetNextAvailableStep();

			// SendResponse returns true when execution should end; it may also change nextStep.
			var endExecution = SendResponse(actionResultData, fileName, ref nextStep);

			// When execution is not ending, the next step runs before this result is finished.
			if (!endExecution)
			{
				// proceed with the next Execution step
				ExecuteInternal(nextStep);
			}

			try
			{
				// The final report is sent only when execution has ended.
				if (!endExecution)
				{
					return;
				}

				// if all files are uploaded  - import is complete, then raise the event
				OnAllTaskComplete(actionResultData);
			}
			catch (ArgumentNullException exception)
			{
				// log the exception here
				_Log?.ErrorEvent(LogScenarioEvent.Unknown, "Error in Firmware Update with exception: {Exception}", exception);
			}
		}

		/// <summary>
		/// Handling the response and logging the result in send response
		/// Response can be either Success or fail
		/// Record the file to be used when Fail occur, 
		/// In success, no need to record the file to be processed
		/// Successifully Send a Notification to the user
		/// If the process has to continue for Default Login
		/// Send the next Sftp Task by setting the step to CleanUp
		/// files processed list will store 
		/// firmware file to be processed will move to next index
		/// sucess or fail will be decided in befault Task actor 
		/// Based in the Error recieved for the third place
		/// We need to update the step, so that continue the process for the Files present
		/// STEP 1 : Check the value of current step
		///		1) if the value is Login, (Login can be non default login or Default Login) :
		///			a) Login is successifull Add string to file uploaded successful list
		///			b) if the MessageID == ErrorMessageId then
		///					= Login failed Add File to not uploaded list
		///			d) setting the current step as CleanUp using base_NextStep()
		///		b) If the value is CleanUp :
		///			a) if the MessageID == successMessageID and Status = Success then add the file with version numbert to uploaded successful
		///			b) if the MessageID == ErrorMessageID then file will be in fauth
		/// 	c) add the file to not uploaded list and restart the process moving to the next step.
		/// STEP2 : setting the current file index to 1 to ready for next Download
		/// STEP3 : Checking the values for future updates
		/// STEP4 : send the response
		/// </summary>
		/// <param name="actionResultData"></param>
		/// <param name="filename"></param>
		/// <param name="nextStep"></param>
		private bool SendResponse(INetworkActionResultData actionResultData, string filename, ref IOTaskStepType nextStep)
		{
			// Setup returned as the next step means no steps remain.
			var endExecution = nextStep.Equals(IOTaskStepType.Setup);

			if (actionResultData.Status.Equals(NetworkActionStatus.Success))
			{
				// Every success is recorded, and OnAllTaskComplete uses that record to decide the
				// overall result.
				_FileUploadStatus.Add(actionResultData.Status);
				Context.Parent.Tell(
					new DeviceTaskStatus(
						_Operation.Device.MacAddress,
						DeviceStatusType.StatusMessage,
						TaskNameInternal + "Success",
						filename,
						RequireNotificationOnResult));

				// setting the next file to be downloaded index
				_CurrentFileIndex = GetNextFileToUpload();

				// A successful Login is not the upload itself, so the following step is taken
				// instead.
				if (_CurrentTaskStep.Equals(IOTaskStepType.Login) &&
					!nextStep.Equals(IOTaskStepType.Login))
				{
					// move to the next step in case of a successful Login
					nextStep = GetNextAvailableStep();
				}

				// Execution ends when no step or no file is left; e.g. with 2 files, success on
				// index 1 gives index -1.
				endExecution = nextStep.Equals(IOTaskStepType.Setup) ||
								_CurrentFileIndex == -1;
			}
			//Sends Notif
			else if (actionResultData.Status.Equals(NetworkActionStatus.Failed))
			{
				// A failure is reported only when the next step is not CleanUp or this step was
				// CleanUp, so a failed Login followed by CleanUp moves on to CleanUp without being
				// reported or advancing to the next file.
				if (!nextStep.Equals(IOTaskStepType.CleanUp) ||
					_CurrentTaskStep.Equals(IOTaskStepType.CleanUp))
				{
					// in case of failure, add the file which actually failed, not the one for the next step
					_FileUploadStatus.Add(actionResultData.Status);
					Context.Parent.Tell(
						new DeviceTaskStatus(
							_Operation.Device.MacAddress,
							DeviceStatusType.StatusMessage,
							TaskNameInternal + "Fail",
							filename,
							RequireNotificationOnResult));

					// setting the next file to be downloaded index
					_CurrentFileIndex = GetNextFileToUpload();
				}
			}

			return endExecution;
		}
		/// <summary>
		/// getting updated Firmware datat while performing operation
		/// Following methods will be called to executing the task
		///		Adding the task to the Firmware Export index
		/// </summary>
		private void OnUpdateStart(PniFirmwareUpdate firmwareUpdateData)
		{
			// Serialises step creation for this update.
			lock (_FirmwareUpdateRosOperationLockObject)
			{
				if (firmwareUpdateData == null)
				{
					throw new ArgumentNullException();
				}

				// Login | ReadIOData | CleanUp
				AddTasksForFilesToDownload(firmwareUpdateData);
			}
		}

		/// <summary>
		/// Add login, ReadIoData and CleanUp for all files in case of default login,
		/// getting all the files assigned to firmware task and their total count and executing till all files are downloaded
		/// Setting the default virtual function to follow the base functionality, currently this function is not updated
		/// </summary>
		private void AddTasksForFilesToDownload(PniFirmwareUpdate firmwareUpdateData)
		{

			if (firmwareUpdateData == null)
			{
				throw new ArgumentNullException();
			}

			if (firmwareUpdateData.FirmwareFiles != null &&
				firmwareUpdateData.FirmwareFiles.Any())
			{
				// Getitng the count (Files) assigned to the Firmware Task
				var fileDownloadCountToBePerformed = firmwareUpdateData.FirmwareFiles.Count;

				// Excution Steps Record
				for (var count = 1; count < fileDownloadCountToBePerformed; count++)
				{
					if (ActorSystemServices.CredentialsService.HasNonDefaultCredentials)
					{
						// Step1 
						_ExecutionSteps.Add(IOTaskStepType.Login);
					}
					//Step2 : CleanUp
					_ExecutionSteps.Add(IOTaskStepType.CleanUp);
				}
			}
		}

		/// <summary>
		/// Get the next firmware file from the list of files
		/// if there are no more firmware files or if the current file is the last,
		/// return -1
		/// </summary>
		/// <returns></returns>
		private int GetNextFileToUpload()
		{
			// -1 means no further file; e.g. 3 files at index 2 give -1.
			var nextFileIndexToImport = -1;

			if (_FirmwareFiles != null &&
				_FirmwareFiles.Any() &&
				_FirmwareFiles.Count > _CurrentFileIndex + 1)
			{
				// increment the file counter
				nextFileIndexToImport = _CurrentFileIndex + 1;
			}

			return nextFileIndexToImport;
		}

		/// <summary>
		///  Notify the upper layer about the failure and send the error information
		///  Send the firware File process State, success , failed messages will be shreared from here
		///  This is called when the task complete in the Execution Step
		/// Get the Error description during failure and update the result APIs Error Information Container for process information
		/// Update the new status information 
		/// PniFirmwareUpdate is a custom data model to get the information of IO Service 
		/// In Successful Response return only non zero records from success model
		/// </summary>
		/// <param name="actionResultData"></param>
		private void OnAllTaskComplete(INetworkActionResultData actionResultData)
		{
			string responseInfo;
			string errorDescription = string.Empty;

			if (actionResultData == null)
			{
				throw new ArgumentNullException();
			}

			// If any file succeeded, the whole operation is reported as a success even when the
			// final result failed.
			var isSuccess = _FileUploadStatus.Contains(NetworkActionStatus.Success);

			if (actionResultData.Status.Equals(NetworkActionStatus.Success))
			{
				responseInfo = "Success";
			}
			else
			{
				if (isSuccess)
				{
					responseInfo = "Success";
					// The result is rebuilt as a success so the parent receives a consistent
					// status; this cast assumes the result is an IOActionResultData.
					actionResultData = new IOActionResultData
					{
						Status = NetworkActionStatus.Success,
						OperationsIdentifier = actionResultData.OperationsIdentifier,
						Data = (actionResultData as IOActionResultData).Data,
						DeviceIdentifier = actionResultData.DeviceIdentifier,
						ActionName = (actionResultData as IOActionResultData).ActionName
					};
				}
				else
				{
					responseInfo = "Fail";
					// The error text is only read and checked when no file succeeded.
					errorDescription = actionResultData.GetErrorInformation();
					CheckIfValidErrorNotification(ref errorDescription);
				}
			}

			Context.Parent.Tell(
				new DeviceTaskStatus(
					_Operation.Device.MacAddress,
					DeviceStatusType.NoStatus,
					TaskNameInternal + responseInfo,
					errorDescription,
					RequireNotificationOnResult));

			// Send UI notification information to the device state manager

			Context.Parent.Tell(new NetworkActionResult(actionResultData));

			//Notify the parent as well as the item sender to stop listening to results.
			GlobalActorsStage.IOServiceActor.Tell(new UnSubscribeDeviceNetworkResult());

			// The actor stops itself once the final status has been sent and it has unsubscribed.
			Self.Tell(PoisonPill.Instance);
		}
	}
}
