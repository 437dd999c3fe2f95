/*
 * Runs a firmware update through one SNMP/CLI task actor, which turns the device's
 * image-already-loaded error into FirmwareImageAlreadyPresent and reuses that text for later
 * errors that are not FirmwareUpdateStatus names.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.ActorSystem;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	public class FirmwareUpdateVxWorks300400OperationActor : FirmwareUpdateOperationActor
	{
		#region Public Methods

		protected override void Initialize()
		{
			// Named like the sibling actors: MAC address, operation identifier, then class name.
			_TaskActors.Add(GlobalActorsStage.CreateActor(
				Context,
				() => new FirmwareUpdateVxWorks300400SnmpCliTaskActor(_Operation),
				(_Operation.Device.MacAddress) + ":" + (_Operation.OperationIdentifier) + "-FirmwareUpdateVxWorks300400SnmpCliTaskActor"));
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor for of firmware
		/// </summary>
		public FirmwareUpdateVxWorks300400OperationActor()
			: base(TaskExecutionStrategy.Sequential)
		{
		}

		#endregion
	}
}
