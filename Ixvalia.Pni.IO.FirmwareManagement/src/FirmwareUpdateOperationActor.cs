/*
 * Base for the firmware update operation actors: fixes their pass, fail and progress status values
 * and runs task actors sequentially unless a subclass passes another strategy.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.ActorSystem;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	public class FirmwareUpdateOperationActor : DeviceOperationWithDefinedTaskExecutionActor
	{
		#region Fields

		/// <summary>
		/// Actor name, to be used by the IO service
		/// </summary>
		public const string Name = "FirmwareUploadOperationActor";

		#endregion

		#region Constructor

		public FirmwareUpdateOperationActor(
			TaskExecutionStrategy executionStrategy = TaskExecutionStrategy.Sequential)
			: base(executionStrategy)
		{
			PassStatus = DeviceStatusType.FirmwareUpdateComplete;
			FailStatus = DeviceStatusType.OperationFailed;
			ProgressSatus = DeviceStatusType.Progress;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds no task actors here; each device-family subclass overrides this to fill
		/// _TaskActors.
		/// </summary>
		protected override void Initialize()
		{
		}

		#endregion
	}
}
