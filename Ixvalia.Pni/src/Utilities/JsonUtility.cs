/*
 * Reads and writes JSON files through Newtonsoft.Json, with each path resolved against the
 * directory of the executing assembly. ReadJsonFiles deserializes every .json file in a folder
 * into a list, and WriteToJsonFile serializes one object to a single file.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Ixvalia.Pni.Utilities
{
    public static class JsonUtility
    {
        public static List<T> ReadJsonFiles<T>(string jsonPath)
        {
            // Throws if the folder does not exist. The file order comes from Directory.GetFiles
            // and is not sorted here.
            string[] jsonFiles = Directory.GetFiles(Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), jsonPath), "*.json");

            List<T> collection = new List<T>();
            System.Array.ForEach(jsonFiles, path =>
            {
                string jsonData = File.ReadAllText(path);
                // One element is added per file, and a file holding JSON null adds a null element.
                collection.Add(JsonConvert.DeserializeObject<T>(jsonData));
            });
            return collection;
        }

        /// <summary>
        /// write to json file.
        /// </summary>
        /// <typeparam name="T">the type of the json object.</typeparam>
        /// <param name="jsonPath"></param>
        /// <param name="data">data to be serialized and written to the file</param>
        public static void WriteToJsonFile<T>(string jsonPath, T data, bool overrideExisting = false)
        {
            string filePath = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), jsonPath);
            string jsonData = JsonConvert.SerializeObject(data);
            // File.WriteAllText on the next line creates the file or replaces its content.
            if (overrideExisting && File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            File.WriteAllText(filePath, jsonData);
        }
    }
}
