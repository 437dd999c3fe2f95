using System;
using System.Linq;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	/// <summary>
	/// Maps the "already loaded" device error to FirmwareImageAlreadyPresent and carries that
	/// status over to later failures.
	/// </summary>
	public class FirmwareUpdateVxWorks300400SnmpCliTaskActor : FirmwareUpdateTaskActor
	{
		#region Fields

		// Firmware update - apply the firmware downloaded from the server to the device
		public const string IoActionName = "LoadFirmwareToDevice_4";

		// Firmware update - different or not
		private const string SameFirmwareError = "Error : Firmware image is already loaded";

		private string _NonDefaultError;

		#endregion

		#region Constructor

		public FirmwareUpdateVxWorks300400SnmpCliTaskActor(DeviceOperation operation)
			: base(operation, IoActionName)
		{
			_NonDefaultError = string.Empty;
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
					// check if error message is same firmware, to update the error
					// description accordingly for IOActionData
					if (actionResultData.GetErrorInformation().Equals(SameFirmwareError))
					{
						var item = actionResultData as IOActionResultData;
						if (actionResultData is IOActionResultData ioActionData)
						{
							ioActionData.Data?.ToList().ForEach(
								param => param.ErrorDescription = FirmwareUpdateStatus.FirmwareImageAlreadyPresent.ToString());
						}
						// Remembered so that later failures with text that is not a status name
						// report the same status.
						_NonDefaultError = FirmwareUpdateStatus.FirmwareImageAlreadyPresent.ToString();
						actionResultData = item;
					}

					// Only error text that does not already name a FirmwareUpdateStatus value is
					// replaced, and only once an "already loaded" error has been remembered.
					if (actionResultData != null &&
						!Enum.IsDefined(typeof(FirmwareUpdateStatus), actionResultData.GetErrorInformation()) &&
						!string.IsNullOrEmpty(_NonDefaultError))
					{
						var item = actionResultData as IOActionResultData;
						if (actionResultData is IOActionResultData ioActionData)
						{
							ioActionData.Data?.ToList().ForEach(
								param => param.ErrorDescription = _NonDefaultError);
						}
						actionResultData = item;
					}
				}
			}

			base.HandleNetworkActionResult(actionResultData);
		}
	}
}
