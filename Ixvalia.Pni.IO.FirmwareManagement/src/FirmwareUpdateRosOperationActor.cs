/*
 * Runs a firmware update through one SFTP task actor, which uploads the operation's firmware files
 * one at a time.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.ActorSystem;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	public class FirmwareUpdateRosOperationActor : FirmwareUpdateOperationActor
	{
		#region Public Methods

		protected override void Initialize()
		{
			// The name joins the MAC address and the operation identifier, so two operations on
			// one device get distinct names.
			_TaskActors.Add(
				GlobalActorsStage.CreateActor<FirmwareUpdateRosSftpTaskActor>(
					Context,
					() => new FirmwareUpdateRosSftpTaskActor(_Operation),
					(_Operation.Device.MacAddress) + ":" + (_Operation.OperationIdentifier) + "-FirmwareUpdateRosSftpTaskActor"));
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor for of firmware
		/// </summary>
		public FirmwareUpdateRosOperationActor()
			: base(TaskExecutionStrategy.Sequential)
		{
		}

		#endregion
	}
}
