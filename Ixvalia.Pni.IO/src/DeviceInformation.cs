using Newtonsoft.Json;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// The IP address is required by the constructor; credentials are attached later through the
    /// extension methods.
    /// </summary>
    public class DeviceInformation
    {
        public DeviceInformation(string ipAddress)
        {
            IpAddress = ipAddress;
        }

        /// <summary>
        /// IP address of the device.
        /// </summary>
        [JsonProperty(PropertyName = "ipAddr")]
        public string IpAddress { get; set; }


        /// <summary>
        /// Credential object which has all the required information about device.
        /// It has a snmp object and a ssh object.
        /// </summary>
        [JsonProperty(PropertyName = "credentials")]
        public Credentials Credentials { get; set; }
    }
}
