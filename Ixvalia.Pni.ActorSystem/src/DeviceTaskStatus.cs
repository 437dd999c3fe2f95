using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message when the task's <see cref="DeviceStatus"/> is to be updated
    /// </summary>
    public class DeviceTaskStatus : BaseMessage
    {
        public DeviceStatus Status { get; }
        public DeviceTaskStatus(string deviceIdentifier, DeviceStatusType statusType, string statusDescription, string additionalInformation = "", bool requireNotification = false)
        {
            // RequireNotification is set after construction; it defaults to false, as does
            // additionalInformation, which defaults to empty.
            Status = new DeviceStatus(deviceIdentifier, statusType, statusDescription,additionalInformation) { RequireNotification = requireNotification };
        }
    }
}
