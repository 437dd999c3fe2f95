using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	/// <summary>
	/// MSPS SNMP/CLI update task; all behaviour comes from the base task actor and only the IO
	/// action name differs.
	/// </summary>
	public class FirmwareUpdateMspsSnmpCliTaskActor : FirmwareUpdateTaskActor
	{
		#region Fields

		// First IO Action - apply the firmware downloaded from the server to the device
		public const string IoActionName = "LoadFirmwareToDevice_1";

		#endregion

		#region Constructor

		public FirmwareUpdateMspsSnmpCliTaskActor(DeviceOperation operation)
			: base(operation, IoActionName)
		{
		}

		#endregion
	}
}
