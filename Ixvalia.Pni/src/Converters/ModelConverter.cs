/*
 * Serializes BaseModel-derived objects to JSON strings and back, using one shared set of Json.NET
 * settings. ToTransferObjectData produces the string, and ToModel reads it from a TransferData's
 * Value. Because both directions use Converter.Settings, dates, IP addresses and MAC addresses
 * round-trip through the same custom converters.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Ixvalia.Pni.Core.Model;
using System;
using System.Globalization;

namespace Ixvalia.Pni.Converters
{
    public static class ModelConverter
    {
        public static T ToModel<T>(this TransferData data) where T : BaseModel
        {
            var model = JsonConvert.DeserializeObject<T>(data.Value, Converter.Settings);
            return model;
        }

        public static string ToTransferObjectData<T>(this T modelObject) where T : BaseModel
        {
            return JsonConvert.SerializeObject(modelObject, Converter.Settings);
        }

        internal static class Converter
        {
            /// <summary>
            /// DateParseHandling.None leaves date-like strings as strings unless a typed DateTime
            /// property asks for one. The IsoDateTimeConverter then reads timestamps that have no
            /// offset as UTC. Metadata properties such as "$type" get no special handling.
            /// </summary>
            public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
            {
                DateParseHandling = DateParseHandling.None,
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
                Converters =
                {
                    new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal },
                    new IpAddressConverter(),
                    new MacAddressConverter()
                }
            };
        }
    }
}
