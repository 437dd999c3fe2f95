/*
 * Runs a firmware update through one NETCONF task actor, which picks its IO action from the
 * firmware data's IsRoxVersionGreater flag and maps known device error texts to firmware update
 * status values.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.ActorSystem;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	public class FirmwareUpdateRox2OperationActor : FirmwareUpdateOperationActor
	{
		#region Fields

		// task name, to be used during device task actor creation
		private const string TaskActorName = "-FirmwareUpdateRox2NetConfTaskActor";

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor for of firmware
		/// </summary>
		public FirmwareUpdateRox2OperationActor()
			: base(TaskExecutionStrategy.Sequential)
		{
		}

		#endregion

		#region Public Methods

		protected override void Initialize()
		{
			// The name includes the operation identifier, which keeps two operations on the same
			// device apart.
			_TaskActors.Add(
				GlobalActorsStage.CreateActor<FirmwareUpdateRox2NetConfTaskActor>(
					Context,
					() => new FirmwareUpdateRox2NetConfTaskActor(_Operation),
					(_Operation.Device.MacAddress) + ":" + (_Operation.OperationIdentifier) + TaskActorName));
		}

		#endregion
	}
}
