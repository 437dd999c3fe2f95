/*
 * Adds status, type and progress fields to IOResponse for JSON messages; the percentage is kept as
 * a string, so callers must parse it before doing arithmetic on it.
 */
using Newtonsoft.Json;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.IO
{
    public class IOProgressResponse : IOResponse
    {
        [JsonProperty(PropertyName = "messageStatus")]
        public string MessageStatus { get; set; }

        [JsonProperty(PropertyName = "messageType")]
        public string MessageType { get; set; }

        [JsonProperty(PropertyName = "progressPercentage")]
        public string ProgressPercentage { get; set; }
    }
}
