/*
 * Notification payload carrying a heading, a MessageType, and short and detailed description
 * texts.
 */
using Ixvalia.Pni.Core.Interfaces.Enums;


namespace Ixvalia.Pni.Core.Model
{
    public class NotificationActionData : BaseModel
    {
        public string Heading { get; set; }

        public MessageType MessageType { get; set; }

        public string ShortDescription { get; set; }

        public string DetailedDescription { get; set; }
    }
}
