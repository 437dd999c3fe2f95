using Ixvalia.Pni.Core.Interfaces;
using System;
using System.Diagnostics;

namespace Ixvalia.Pni.Utilities
{
    /// <summary>
    /// Debugger display only. It does not affect the JSON written by ConfigurationsLogger.
    /// </summary>
    [DebuggerDisplay("{LogTime.ToString(\"HH: mm:ss: ffff\")}:({ObjectId}-{ThreadId}){LogType}:{LogMessage}")]
    public class OperationLog
    {
        /// <summary>
        /// the time when the log was created.
        /// </summary>
        public DateTime LogTime { get; set; }

        /// <summary>
        /// an identifier for the operation log.
        /// </summary>
        public string OperationIdentifier { get; set; }

        /// <summary>
        /// the device identifier.
        /// </summary>
        public string DeviceIdentifier { get; set; }

        /// <summary>
        /// the type of the log created.
        /// </summary>
        public OperationLogType LogType { get; set; }

        /// <summary>
        /// Low by default when added through AddOperationLog.
        /// </summary>
        public RequestPriorityType PriorityType { get; set; }

        public RequestPriorityValue PriorityValue { get; set; }

        /// <summary>
        /// the message that will be logged.
        /// </summary>
        public string LogMessage { get; set; }

        /// <summary>
        /// the description of the operation log.
        /// </summary>
        public string Description { get; set; }
        
        /// <summary>
        /// ObjectId and ThreadId are free text and are empty when not passed to AddOperationLog.
        /// </summary>
        public string ObjectId { get; set; }

        public string ThreadId { get; set; }
    }
}
