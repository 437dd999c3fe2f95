/*
 * Status message about one device identified by a string. The status type and notification flag
 * can change after construction, while the identifier, description and additional information stay
 * as given; these default to empty strings and no notification.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public class DeviceStatus : BaseMessage
    {
        #region Constructor

        public DeviceStatus(string deviceIdentifier, DeviceStatusType status, string description = "",
            string additionalInformation = "", bool requireNotification = false)
        {
            Status = status;
            DeviceIdentifier = deviceIdentifier;
            Description = description;
            AdditionalInformation = additionalInformation;
            RequireNotification = requireNotification;
        }

        #endregion

        #region Public Properties

        public DeviceStatusType Status { get; set; }
        public bool RequireNotification { get; set; }

        public string DeviceIdentifier { get; }

        public string Description { get; }

        public string AdditionalInformation { get; }

        #endregion

    }
}
