// Stand-in for Easy Save 3: keys kept in one JSON file per save name inside a save folder, so a save
// outlives the process that wrote it.
using System;
using System.Collections.Generic;
using System.IO;
using ES3Internal;
using Newtonsoft.Json.Linq;

public static class ES3
{
    public enum ReferenceMode { ByRef, ByValue, ByRefAndValue }

    public static void Save<T>(string key, T value, string filePath) => ES3File.Change(filePath, keys => keys[key] = JToken.FromObject(value));

    public static void Save<T>(string key, T value, string filePath, ES3Settings settings) => Save(key, value, filePath);

    public static T Load<T>(string key, string filePath)
        => ES3File.Read(filePath).TryGetValue(key, out JToken value) ? value.ToObject<T>() : throw new KeyNotFoundException($"Key \"{key}\" was not found in file \"{filePath}\"");

    public static bool KeyExists(string key, string filePath) => ES3File.Read(filePath).ContainsKey(key);

    public static void DeleteKey(string key, string filePath) => ES3File.Change(filePath, keys => keys.Remove(key));
}

public class ES3Settings
{
    public ES3.ReferenceMode referenceMode;

    public ES3Settings(ES3.ReferenceMode referenceMode) => this.referenceMode = referenceMode;
}

[AttributeUsage(AttributeTargets.Class)]
public class ES3Serializable : Attribute { }

namespace ES3Internal
{
    public static class ES3File
    {
        /// <summary>The save folder; the host points it where the saves live.</summary>
        public static string folder = Path.Combine(Environment.CurrentDirectory, "saves");

        internal static JObject Read(string file)
        {
            string path = Path.Combine(folder, file);
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        internal static void Change(string file, Action<JObject> change)
        {
            JObject keys = Read(file);
            change(keys);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, file), keys.ToString());
        }
    }
}
