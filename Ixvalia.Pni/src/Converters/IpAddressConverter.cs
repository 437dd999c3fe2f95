using System.Diagnostics.CodeAnalysis;
using System.Net;
using Newtonsoft.Json;

namespace Ixvalia.Pni.Converters
{
    public class IpAddressConverter : JsonConverter<IPAddress>
    {
        public override void WriteJson(JsonWriter writer, [AllowNull] IPAddress value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        public override IPAddress ReadJson(
            JsonReader reader,
            System.Type objectType,
            [AllowNull] IPAddress existingValue,
            bool hasExistingValue,
            JsonSerializer serializer)
        {
            // Any existing value is ignored; the result depends only on the current token's text,
            // which must pass both the empty check and IPAddress.TryParse.
            if (reader != null && reader.Value != null && !string.IsNullOrEmpty(reader.Value.ToString())
                && IPAddress.TryParse(reader.Value.ToString(), out var parsedAddress))
            {
                return parsedAddress;
            }

            return IPAddress.None;
        }
    }
}
