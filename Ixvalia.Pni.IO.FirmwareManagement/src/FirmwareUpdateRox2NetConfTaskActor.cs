using System.Linq;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.ActorSystem;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	/// <summary>
	/// ROX II NetConf task; it maps known device error strings to FirmwareUpdateStatus names before
	/// the base handles them.
	/// </summary>
	public class FirmwareUpdateRox2NetConfTaskActor : FirmwareUpdateTaskActor
	{
		#region Fields

		// Firmware update - apply the firmware downloaded from the server to the device
		public const string IoActionName1 = "LoadFirmwareToDevice_5";

		// Firmware update - apply the firmware downloaded from the server to the device to allow downgrade
		public const string IoActionName2 = "LoadFirmwareToDevice_ROX2_2";

		// Firmware update - different or not
		private const string SameFirmwareError1 = "Error : No differences detected in target version. Nothing to upgrade.";

		// Firmware update - not greater ROX version
		private const string SameFirmwareError2 = "Error : Image ROX version is not greater than the current ROX version.";

		// Firmware update - restart pending
		private const string RestartPendingError = "Error : Reboot Pending due to Last Upgrade.";

		// Constant to check for error message in response
		private const string BadCredentialsError = "Error : Bad Credentials";

		#endregion

		#region Constructor

		/// <summary>
		/// The action name is chosen statically from the operation data before the base constructor
		/// runs.
		/// </summary>
		public FirmwareUpdateRox2NetConfTaskActor(DeviceOperation operation)
			: base(operation, GetIoActionName(operation?.Data))
		{
			// The empty string means no error has yet been recorded during a Login step.
			NonDefaultErrorMessage = string.Empty;
		}

		#endregion

		/// <summary>
		/// To check error response and update the response accordingly
		/// </summary>
		/// <param name="actionResultData"></param>
		protected override void HandleNetworkActionResult(
			INetworkActionResultData actionResultData)
		{
			if (actionResultData != null)
			{
				if (actionResultData.Status.Equals(NetworkActionStatus.Failed) &&
					!string.IsNullOrEmpty(actionResultData.GetErrorInformation()))
				{
					// checks if error message is same firmware 1, to update the error
					// description accordingly for IOActionData
					if (actionResultData.GetErrorInformation().Equals(SameFirmwareError1) ||
						actionResultData.GetErrorInformation().Equals(SameFirmwareError2))
					{
						// Both "same version" messages map to FirmwareVersionsSame.
						actionResultData = UpdateErrorDescription(actionResultData, FirmwareUpdateStatus.FirmwareVersionsSame);
					}
					// checks if error message is due to rebot pending
					// update the error description accordingly for IOActionData
					else if (actionResultData.GetErrorInformation().Equals(RestartPendingError))
					{
						actionResultData = UpdateErrorDescription(actionResultData, FirmwareUpdateStatus.RestartPending);
					}
					// checks if error message is bad credentials
					// update the error description accordingly for IOActionData
					else if (actionResultData.GetErrorInformation().Equals(BadCredentialsError))
					{
						actionResultData = UpdateErrorDescription(actionResultData, FirmwareUpdateStatus.BadCredentialsError);
					}

					// When Login steps exist and the recorded Login error is not bad credentials,
					// a bad-credentials result takes the recorded error description instead.
					if (_ExecutionSteps.Contains(IOTaskStepType.Login))
					{
						if (!NonDefaultErrorMessage.Equals(FirmwareUpdateStatus.BadCredentialsError.ToString()))
						{
							// check if error message is bad credentials, to update the error
							// description accordingly for IOActionData
							if (actionResultData.GetErrorInformation().Equals(FirmwareUpdateStatus.BadCredentialsError.ToString()))
							{
								var item = actionResultData as IOActionResultData;
								if (actionResultData is IOActionResultData ioActionData)
								{
									ioActionData.Data.ToList().ForEach(
										param => param.ErrorDescription = NonDefaultErrorMessage);
								}
								actionResultData = item;
							}
						}
					}
				}
			}

			base.HandleNetworkActionResult(actionResultData);
		}

		private INetworkActionResultData UpdateErrorDescription(INetworkActionResultData actionResultData, FirmwareUpdateStatus status)
		{
			if (actionResultData != null)
			{
				var item = actionResultData as IOActionResultData;
				if (actionResultData is IOActionResultData ioActionData)
				{
					ioActionData.Data.ToList().ForEach(
						param => param.ErrorDescription = status.ToString());
				}

				// Looks at the step just executed, so it needs _CurrentExecutionStepIndex of at
				// least 1.
				if (_ExecutionSteps[_CurrentExecutionStepIndex - 1].Equals(IOTaskStepType.Login))
				{
					NonDefaultErrorMessage = status.ToString();
				}
				actionResultData = item;
			}
			return actionResultData;
		}

		private static  string GetIoActionName(DeviceConfiguration operationData)
		{
			if (operationData != null)
			{
				// check if firmware version is greater
				// This is to allow the downgrade from ROX II V2.24 to lower version
				// also this will allow upgrade up to ROX II V2.24
				var device = operationData as PniFirmwareUpdate;
				// IsRoxVersionGreater selects the ROX2_2 action; anything else, including null
				// data, uses LoadFirmwareToDevice_5.
				if (device != null &&
					device.IsRoxVersionGreater)
				{
					return IoActionName2;
				}
			}
			// Firmware update - apply the firmware downloaded from the server to the device
			return IoActionName1;
		}
	}
}
