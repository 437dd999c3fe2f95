/*
 * Status message that reports a device operation's outcome together with its result data.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public class DeviceOperationStatus : BaseMessage
    {
        #region Constructor

        public DeviceOperationStatus(DeviceStatusType statusType, INetworkActionResultData data,
            DeviceOperation operation, bool requireNotification = false)
        {
            DeviceStatusType = statusType;
            ResultData = data;
            // Reads data.Status here, so data must not be null. Status keeps the value seen at
            // construction even if the result data changes later.
            Status = data.Status;
            Operation = operation;
            RequireNotification = requireNotification;
        }

        #endregion

        #region Public Properties
        public DeviceStatusType DeviceStatusType { get; }
        public DeviceOperation Operation { get; }

        public NetworkActionStatus Status { get; }

        public INetworkActionResultData ResultData { get; }

        public bool RequireNotification { get; }
        #endregion
    }
}
