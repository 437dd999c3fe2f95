/*
 * Runs a firmware update through a single SNMP/CLI task actor that adds nothing of its own, so its
 * progress notifications and results follow FirmwareUpdateTaskActor handling.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.ActorSystem;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	public class FirmwareUpdateVxWorks200OperationActor : FirmwareUpdateOperationActor
	{
		#region Public Methods

		protected override void Initialize()
		{
			// The child name adds the operation identifier to the MAC address.
			_TaskActors.Add(GlobalActorsStage.CreateActor(
				Context,
				() => new FirmwareUpdateVxWorks200SnmpCliTaskActor(_Operation),
				(_Operation.Device.MacAddress) + ":" + (_Operation.OperationIdentifier) + "-FirmwareUpdateVxWorks200SnmpCliTaskActor"));
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor for of firmware
		/// </summary>
		public FirmwareUpdateVxWorks200OperationActor()
			: base(TaskExecutionStrategy.Sequential)
		{
		}

		#endregion
	}
}
