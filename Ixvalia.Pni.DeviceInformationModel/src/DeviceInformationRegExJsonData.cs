/*
 * JSON shape pairing a device family name with a regular expression string, under the top-level
 * "DeviceInformationModelRegEx" array. Both values are kept as raw strings.
 */
using Newtonsoft.Json;

namespace Ixvalia.Pni.DeviceInformationModel
{
    public class DeviceInformationRegExJsonData
    {
        [JsonProperty(PropertyName = "DeviceInformationModelRegEx")]
        public DeviceInformationModelRegularExpression[] DeviceInformationModelRegEx { get; set; }

        public class DeviceInformationModelRegularExpression
        {
            [JsonProperty(PropertyName = "DeviceFamily")]
            public string DeviceFamily { get; set; }

            [JsonProperty(PropertyName = "RegularExpression")]
            public string RegularExpression { get; set; }
        }
    }
}
