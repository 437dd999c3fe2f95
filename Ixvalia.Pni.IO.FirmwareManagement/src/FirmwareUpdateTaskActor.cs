using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.ActorSystem;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	/// <summary>
	/// Base firmware task; it turns progress notifications into Progress statuses and passes every
	/// other result to the device IO base.
	/// </summary>
	public class FirmwareUpdateTaskActor : DeviceIOOperationTaskActor
	{
		#region Fields

		/// <summary>
		/// Task name
		/// </summary>
		public const string TaskName = "FirmwareUpdate";

		#endregion

		#region Constructor

		public FirmwareUpdateTaskActor(DeviceOperation operation, string ioActionName)
			: base(ioActionName, operation)
		{
			TaskNameInternal = TaskName;
		}

		#endregion

		#region Public Methods

		/// <summary>
		///Get IO Action data type for the IO operation
		/// </summary>
		/// <returns></returns>
		protected override IOActionData GetIoActionData()
		{
			// The device argument is null here; the ROS task passes the device instead.
			return new FirmwareUpdateIOOperationData(_Operation.Data as PniFirmwareUpdate, null);
		}

		/// <summary>
		///Handle the result for each action message based on the type of action and its status
		/// </summary>
		/// <param name="actionResultData"></param>
		protected override void HandleNetworkActionResult(INetworkActionResultData actionResultData)
		{
			// A null result is ignored without reaching the base.
			if (actionResultData != null)
			{
				var ioActionResultData = actionResultData as IOActionResultData;
				if (ioActionResultData?.MessageType == IOMessageType.NotificationResult)
				{
					string messageStatus = string.Empty;
					if(!string.IsNullOrEmpty(ioActionResultData.MessageStatus) &&
						ioActionResultData.MessageStatus != "File Upload")
					{
						// Other phases get their spaces removed and become a prefix, e.g. "Erase
						// Flash" at 40 gives "EraseFlash:40", while "File Upload" reports only the
						// percentage.
						messageStatus = ioActionResultData.MessageStatus.Replace(" ", string.Empty) + ":" + ioActionResultData.ProgressPercentage;
					}
					else
					{
						messageStatus = ioActionResultData.ProgressPercentage;
					}
					// for each file upload progress notificaion, notify the mediator
					Context.Parent.Tell(
						new DeviceTaskStatus(
							_Operation.Device.MacAddress,
							DeviceStatusType.NoStatus,
							FirmwareUpdateStatus.Progress.ToString(),
							messageStatus,
							RequireNotificationOnResult));
					// Progress notifications never reach the base handler.
					return;
				}

				base.HandleNetworkActionResult(actionResultData);
			}
		}

		#endregion
	}
}
