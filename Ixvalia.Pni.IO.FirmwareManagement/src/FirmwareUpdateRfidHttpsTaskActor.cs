using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	/// <summary>
	/// RFID HTTPS update task; only the IO action name differs from the base task actor.
	/// </summary>
	public class FirmwareUpdateRfidHttpsTaskActor : FirmwareUpdateTaskActor
	{
		#region Fields

		// Firmware update - apply the firmware downloaded from the server to the device
		public const string IoActionName = "LoadFirmwareToDevice_RFID_C";

		#endregion

		#region Constructor

		public FirmwareUpdateRfidHttpsTaskActor(DeviceOperation operation)
			: base(operation, IoActionName)
		{
		}

		#endregion
	}
}
