/*
 * Loads JSON metadata files for services or requests from a Meta folder that sits next to the
 * application. Both public methods reject a null metaPath and then share GetTheTokens. That method
 * replaces the caller's metaPath with the directory of the executing assembly and returns one
 * token per file.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Ixvalia.Pni.Utilities
{
    public static class DynamicLoaderUtil
    {
       /// <summary>
       /// Gets the service tokens from the meta json files.
       /// </summary>
       /// <param name="metaPath"></param>
       /// <returns></returns>
        public static List<JToken> GetTheServiceTokensFromMeta(ref string metaPath)
        {
            if (metaPath == null)
            {
                throw new ArgumentNullException(nameof(metaPath));
            }

            return GetTheTokens(Path.Combine("..", "Meta", "Services"),ref metaPath, "Services");

        }

        public static List<JToken> GetTheRequestTokensFromMeta(ref string metaPath)
        {
            if (metaPath == null)
            {
                throw new ArgumentNullException(nameof(metaPath));
            }

            return GetTheTokens(Path.Combine("..", "Meta", "Requests"), ref metaPath, "Requests");

        }

        private static List<JToken> GetTheTokens(string jsonPath, ref string metaPath, string tokenType)
        {
            // The incoming metaPath is only checked for null. It is overwritten here, so the
            // caller gets back the assembly directory.
            metaPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();
            string[] jsonFiles = Directory.GetFiles(Path.Combine(metaPath, jsonPath), "*.json");
            List<JToken> Tokens = new List<JToken>();
            System.Array.ForEach(jsonFiles, path =>
            {
                string jsonData = File.ReadAllText(path);
                // The JObject indexer returns null when the file has no property named tokenType,
                // so a null entry is added for that file.
                Tokens.Add(JObject.Parse(jsonData)[tokenType]);

            });
            return Tokens;
        }



    }
}
