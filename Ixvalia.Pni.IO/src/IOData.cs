using Newtonsoft.Json;

namespace Ixvalia.Pni.IO
{
    public class ActionParameter
    {
        /// <summary>
        /// Name of the action parameter.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Action parameter value.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        /// <summary>
        /// Error description in case action parameter fails to be processed.
        /// </summary>
        [JsonProperty(PropertyName = "Error Description")]
        public string ErrorDescription { get; set; }
    }

    /// <summary>
    /// A copy of ActionParameter without JSON attributes, used inside the data models.
    /// </summary>
    public class ActionParameterData
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string ErrorDescription { get; set; }
    }

    /// <summary>
    /// Holds the SNMP and SSH credentials. Either may be null when only one is added.
    /// </summary>
    public class Credentials
    {
        /// <summary>
        /// SNMP object containing all the required information about credentials for v1, v2c and v3 .
        /// </summary>
        [JsonProperty(PropertyName = "snmpWrite")]
        public SnmpCredentials SnmpWrite { get; set; }

        /// <summary>
        /// SSH object containing all the required information about ssh credentials.
        /// </summary>
        [JsonProperty(PropertyName = "cli")]
        public SshCredentials Cli { get; set; }
    }
}
