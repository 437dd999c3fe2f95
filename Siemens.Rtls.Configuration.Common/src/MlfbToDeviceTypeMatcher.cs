/*
 * Loads a JSON object from RtlsMlfbAndDeviceTypes.json in the executing assembly's folder. Each
 * top-level property is copied into a string-to-string dictionary, keyed by property name, with
 * the value token's text as the value.
 */
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Siemens.Rtls.Configuration.Common
{
    class MlfbToDeviceTypeMatcher
    {
        public IDictionary<string, string> MlfbDeviceTypeMeta { get; set; }
        public MlfbToDeviceTypeMatcher()
        {
            MlfbDeviceTypeMeta = new Dictionary<string, string>();
        }

        public void MatchMlfbToDeviceType()
        {
            string folderPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();
            var jsonString = File.ReadAllText(Path.Combine(folderPath, "RtlsMlfbAndDeviceTypes.json"));
            var jsonObject = JObject.Parse(jsonString);
            foreach (var jsonData in jsonObject)
            {
                // Keys already in the dictionary are kept, so repeated calls or preloaded entries
                // are never overwritten.
                if (!(MlfbDeviceTypeMeta.ContainsKey(jsonData.Key)))
                {
                    MlfbDeviceTypeMeta.Add(jsonData.Key, jsonData.Value.ToString());
                }
            }
        }
    }
}
