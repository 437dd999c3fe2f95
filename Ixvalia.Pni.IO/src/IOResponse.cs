/*
 * JSON models for an action exchange. An IORequest carries a session id, a device list and
 * Operation items, each naming an API action and its parameters. An IOResponse reports one
 * action's IP address, status and result parameters back under the session id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.IO
{
    public class IORequest : BaseModel
    {
        /// <summary>
        /// Both lists start empty, so callers can add devices and operations straight away without
        /// null checks.
        /// </summary>
        public IORequest()
        {
            DeviceInformation = new List<DeviceInformation>();
            Operations = new List<Operation>();
        }

        [JsonProperty(PropertyName = "sessionIdentifier")]
        public string SessionIdentifier { get; set; }

        [JsonProperty(PropertyName = "deviceInfo")]
        public IList<DeviceInformation> DeviceInformation { get; set; }

        [JsonProperty(PropertyName = "operations")]
        public IList<Operation> Operations { get; set; }
    }

    public class IOResponse : BaseModel
    {
        [JsonProperty(PropertyName = "sessionIdentifier")]
        public string SessionIdentifier { get; set; }

        [JsonProperty(PropertyName = "ipAddress")]
        public string IpAddress { get; set; }

        [JsonProperty(PropertyName = "actionName")]
        public string ActionName { get; set; }

        [JsonProperty(PropertyName = "actionType")]
        public string ActionType { get; set; }

        [JsonProperty(PropertyName = "actionStatus")]
        public string ActionStatus { get; set; }

        /// <summary>
        /// Stays null when the JSON has no resultData key, because nothing initializes it.
        /// </summary>
        [JsonProperty(PropertyName = "resultData")]
        public IList<ActionParameter> ResultData { get; set; }
    }

    public class Operation
    {
        /// <summary>
        /// Sets only the name and the parameters; PriorityType stays null and PriorityValue stays 0
        /// until they are assigned.
        /// </summary>
        public Operation(string actionName, IList<ActionParameter> actionParameters)
        {
            ActionName = actionName;
            ActionParameters = actionParameters;
        }

        /// <summary>
        /// Serialized under exactly the key spelled here; renaming the key changes the wire format.
        /// </summary>
        [JsonProperty(PropertyName = "opertationType")]
        public string PriorityType { get; set; }

        [JsonProperty(PropertyName = "operationPriority")]
        public int PriorityValue { get; set; }

        [JsonProperty(PropertyName = "actionName")]
        public string ActionName { get; set; }

        [JsonProperty(PropertyName = "taskParameters")]
        public IList<ActionParameter> ActionParameters { get; set; }
    }
}
