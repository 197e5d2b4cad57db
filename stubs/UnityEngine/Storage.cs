// Stand-in for the Unity engine: PlayerPrefs kept in PlayerPrefs.json in the working folder,
// JsonUtility handed on to Newtonsoft.Json, and the clipboard. Not Unity's code.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        internal static Dictionary<string, string> values;

        static Dictionary<string, string> Values => values ??= File.Exists(FileName)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FileName))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key) => Values.TryGetValue(key, out string value) ? value : "";
        public static void SetString(string key, string value) => Values[key] = value;
        /// <summary>
        /// Only this writes the file, so values set since the last Save are lost when the process
        /// ends; Unity also writes prefs when the application quits.
        /// </summary>
        public static void Save() => File.WriteAllText(FileName, JsonConvert.SerializeObject(Values));
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
