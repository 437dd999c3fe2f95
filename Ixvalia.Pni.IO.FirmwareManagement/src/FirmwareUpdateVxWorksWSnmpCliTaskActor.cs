using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	/// <summary>
	/// VxWorks W task; only the IO action name differs from the base task actor.
	/// </summary>
	public class FirmwareUpdateVxWorksWSnmpCliTaskActor : FirmwareUpdateTaskActor
	{
		#region Fields

		// Firmware update - apply the firmware downloaded from the server to the device
		public const string IoActionName = "LoadFirmwareToDevice_2";
		#endregion

		#region Constructor

		public FirmwareUpdateVxWorksWSnmpCliTaskActor(DeviceOperation operation)
			: base(operation, IoActionName)
		{
		}

		#endregion
	}
}
