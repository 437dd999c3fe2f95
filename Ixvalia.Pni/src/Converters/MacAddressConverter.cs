using Newtonsoft.Json;
using Ixvalia.Pni.Core.Model;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace Ixvalia.Pni.Converters
{
    /// <summary>
    /// MacAddressConverter
    /// </summary>
    public class MacAddressConverter : JsonConverter<PhysicalAddress>
    {
        /// <summary>
        /// Unparseable input falls back to an all-zero address, so ReadJson never returns null.
        /// </summary>
        private const string EmptyMacAddress = "000000000000";

        /// <summary>
        /// Exactly 12 hex digits with no separators. Input with dashes or colons is therefore
        /// treated as invalid.
        /// </summary>
        private const string rgxMacAddress = @"^[a-fA-F0-9]{12}$";

        /// <summary>
        /// Writes the json.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The serializer.</param>
        public override void WriteJson(JsonWriter writer, [AllowNull] PhysicalAddress value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        /// <summary>
        /// Reads the json.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value.</param>
        /// <param name="hasExistingValue">if set to <c>true</c> [has existing value].</param>
        /// <param name="serializer">The serializer.</param>
        /// <returns>MacAddress.</returns>
        public override PhysicalAddress ReadJson(
            JsonReader reader,
            Type objectType,
            [AllowNull] PhysicalAddress existingValue,
            bool hasExistingValue,
            JsonSerializer serializer)
        {
            // A missing reader or a null token both produce null data, which then maps to the
            // all-zero address.
            var data = reader?.Value?.ToString();
            return PhysicalAddress.Parse(IsValidMacAddress(data) ? data : EmptyMacAddress);
        }

        /// <summary>
        /// Determines whether this instance is valid mac address.
        /// </summary>
        /// <param name="value">The search value.</param>
        /// <returns>
        ///   <c>true</c> if this instance is valid mac address; otherwise, <c>false</c>.
        /// </returns>
        private bool IsValidMacAddress(string value)
        {
            var states = false;

            // A new compiled regex is built on every call.
            Regex regex = new Regex(
                rgxMacAddress,
                RegexOptions.Compiled | RegexOptions.IgnoreCase);

            if (!string.IsNullOrEmpty(value) && regex.IsMatch(value))
            {
                states = true;
            }

            return states;
        }
    }
}
