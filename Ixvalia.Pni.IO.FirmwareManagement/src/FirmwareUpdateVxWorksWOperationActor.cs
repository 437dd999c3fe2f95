/*
 * Runs a firmware update through one SNMP/CLI task actor with base firmware task handling; the
 * same task class is also one of the three task actors in the Msps operation.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.ActorSystem;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	public class FirmwareUpdateVxWorksWOperationActor : FirmwareUpdateOperationActor
	{
		#region Public Methods

		protected override void Initialize()
		{
            // The identifier in the name keeps two operations on one device apart.
            _TaskActors.Add(GlobalActorsStage.CreateActor(
                Context,
                () => new FirmwareUpdateVxWorksWSnmpCliTaskActor(_Operation),
                (_Operation.Device.MacAddress) + ":" + (_Operation.OperationIdentifier) + "-FirmwareUpdateVxWorksWSnmpCliTaskActor"));
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor for of firmware
		/// </summary>
		public FirmwareUpdateVxWorksWOperationActor()
			: base(TaskExecutionStrategy.Sequential)
		{
		}

		#endregion
	}
}
