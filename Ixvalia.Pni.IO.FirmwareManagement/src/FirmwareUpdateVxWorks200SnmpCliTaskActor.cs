using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	/// <summary>
	/// VxWorks 200 task; only the IO action name differs from the base task actor.
	/// </summary>
	public class FirmwareUpdateVxWorks200SnmpCliTaskActor : FirmwareUpdateTaskActor
	{
		#region Fields

		// Firmware update - apply the firmware downloaded from the server to the device
		public const string IoActionName = "LoadFirmwareToDevice_3";

		#endregion

		#region Constructor

		public FirmwareUpdateVxWorks200SnmpCliTaskActor(DeviceOperation operation)
			: base(operation, IoActionName)
		{
		}

		#endregion
	}
}
