using System;
using Akka.Actor;

using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.ActorSystem;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
	/// <summary>
	/// Runs three SNMP/CLI task actors for one device under the Random execution strategy, not the
	/// Sequential one the other families use.
	/// </summary>
	public class FirmwareUpdateMspsOperationActor : FirmwareUpdateOperationActor
	{
		#region Fields

		// if failure occurs while execution step related to maintenance mode then do not update Folder state
		private const string TaskFailureMessage = "Fail";

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor for of firmware
		/// </summary>
		public FirmwareUpdateMspsOperationActor() : base(TaskExecutionStrategy.Random)
		{

		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Each child name starts with the device MAC address, so the names tie the task actors to
		/// the device being updated.
		/// </summary>
		protected override void Initialize()
		{
			// Perform FW update through SNMP & CLI
			_TaskActors.Add(GlobalActorsStage.CreateActor(
				Context,
				() => new FirmwareUpdateMspsSnmpCliTaskActor(_Operation),
				(_Operation.Device.MacAddress) + "-" + ("FirmwareUpdateMspsSnmpCliTaskActor")));

            // Perform FW update through Telnet, FTP 
            _TaskActors.Add(GlobalActorsStage.CreateActor(
                Context,
                () => new FirmwareUpdateVxWorksWSnmpCliTaskActor(_Operation),
                (_Operation.Device.MacAddress) + "-" + ("FirmwareUpdateVxWorksWSnmpCliTaskActor")));

            // Perform FW update through SNMP, Telnet, SFTP 
            _TaskActors.Add(GlobalActorsStage.CreateActor(
                Context,
                () => new FirmwareUpdateVxWorks300400SnmpCliTaskActor(_Operation),
                (_Operation.Device.MacAddress) + "-" + ("FirmwareUpdateVxWorksWSnmpCliTaskActor")));

        }

		/// <summary>
		/// Forces every status from a child to the progress status before it is passed up, whatever
		/// status the child set.
		/// </summary>
		protected override void HandleDeviceTaskStatus(DeviceTaskStatus deviceStatus)
		{
			// A null status is dropped without any notification.
			if (deviceStatus != null)
			{
				// update the status value based on the message type
				deviceStatus.Status.Status = this.ProgressSatus;

				// if the task actor and device has failure in maintenance mode step then do not update the status on parent device state manager actor
				if (_TaskActors.Count > 0 &&
					deviceStatus.Status.Description.Contains(TaskFailureMessage))
				{
					// Once task actors exist, any status whose description contains "Fail" stops
					// here and never reaches the parent.
					return;
				}

				// Send UI notification information to the device state manager
				Context.Parent.Tell(deviceStatus);
			}
		}

		#endregion
	}
}
