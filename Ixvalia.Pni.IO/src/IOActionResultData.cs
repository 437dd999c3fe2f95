using Ixvalia.Pni.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;


namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Result of an IO action for one device. Status and messages are strings, and the
    /// per-parameter data lives in Data.
    /// </summary>
    public class IOActionResultData : INetworkActionResultData
    {
        /// <summary>
        /// Gets or sets the operation identifier.
        /// </summary>
        public string OperationsIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the device identifier.
        /// </summary>
        public string DeviceIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the operation type.
        /// </summary>
        public string ActionName { get; set; }

        /// <summary>
        /// Gets or sets the message status.
        /// </summary>
        public string MessageStatus { get; set; }

        /// <summary>
        /// Gets or sets the message type.
        /// </summary>
        public IOMessageType MessageType { get; set; }

        /// <summary>
        /// Gets or sets the progress percentage.
        /// </summary>
        public string ProgressPercentage { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        public NetworkActionStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the device configuration.
        /// </summary>
        public IList<ActionParameterData> Data { get; set; }

        /// <summary>
        /// Gets the error information.
        /// </summary>
        /// <returns>Error information.</returns>
        public string GetErrorInformation()
        {
            // For each parameter, takes ErrorDescription when present, otherwise Value. A null
            // Data gives null here.
            var errorInformation = Data?.Select(x => string.IsNullOrEmpty(x.ErrorDescription) ? x.Value : x.ErrorDescription).ToList();
            // A null or empty Data both give an empty string.
            if (!(errorInformation?.Count > 0))
            {
                return string.Empty;
            }

            // Skips blank entries. The first non-blank one wins, so the order of Data decides
            // which message is shown.
            var messages = errorInformation?.FindAll(message => !string.IsNullOrEmpty(message));
            if (!(messages?.Count > 0))
            {
                return string.Empty;
            }

            return messages[0];
        }
    }
}
