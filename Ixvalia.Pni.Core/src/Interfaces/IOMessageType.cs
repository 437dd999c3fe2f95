/*
 * Message kind flags. NotificationResult and PNIKeepAliveReply both equal Progress, which is 1.
 */
using System;


namespace Ixvalia.Pni.Core.Interfaces
{
    [Flags]
    public enum IOMessageType
    {
        None = 0,
        Progress = 1,
        Result = 2,
        NotificationResult = Progress,
        PNIKeepAliveReply = Progress
    }
}
