/*
 * Describes the shape of the static device-information JSON files. The top-level
 * "DeviceInformationModel" array holds family entries, and each entry holds a family name and a
 * "DeviceTypes" list. DeviceInformationMeta reads these, parsing the family with Enum.TryParse and
 * upper-casing type and id as the cache key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Ixvalia.Pni.DeviceInformationModel
{
    public class DeviceInformationModelJsonData
    {
        [JsonProperty(PropertyName = "DeviceInformationModel")]
        public IList<JDeviceInformationModel> DeviceInformationModel { get; set; }

        public class JDeviceInformationModel
        {
            [JsonProperty(PropertyName = "DeviceFamily")]
            public string JDeviceFamily { get; set; }

            [JsonProperty(PropertyName = "DeviceTypes")]
            public IList<JDeviceType> JDeviceTypes { get; set; }
        }

        /// <summary>
        /// The sub-family string is one of the short codes, such as "XC" or "X200", that
        /// DeviceInformationMeta maps to DeviceSubFamily. Unknown codes become Unknown.
        /// </summary>
        public class JDeviceType
        {
            [JsonProperty(PropertyName = "DeviceType")]
            public string DeviceType { get; set; }

            [JsonProperty(PropertyName = "DeviceId")]
            public string DeviceId { get; set; }

            [JsonProperty(PropertyName = "SubFamily")]
            public string SubFamily { get; set; }
        }
    }
}
