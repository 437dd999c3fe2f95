using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.ActorSystem;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	/// <summary>
	/// Creates a single RFID HTTPS task actor per device, run sequentially.
	/// </summary>
	public class FirmwareUpdateRfidOperationActor : FirmwareUpdateOperationActor
	{
		#region Fields

		// task name, to be used during device task actor creation
		private const string TaskActorName = "-FirmwareUpdateRfidHttpsTaskActor";

		#endregion

		#region Public Methods

		protected override void Initialize()
		{
			// The actor name is the MAC address plus a fixed suffix, so it carries no operation
			// identifier.
			_TaskActors.Add(
				GlobalActorsStage.CreateActor<FirmwareUpdateRfidHttpsTaskActor>(
					Context,
					() => new FirmwareUpdateRfidHttpsTaskActor((_Operation)),
					(_Operation.Device.MacAddress) + TaskActorName));
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor for of firmware
		/// </summary>
		public FirmwareUpdateRfidOperationActor()
			: base(TaskExecutionStrategy.Sequential)
		{
		}

		#endregion
	}
}
