// Stand-in for BepInEx's settings file (BepInEx.Configuration): Bind reads the entry from
// <config folder>/<GUID>.cfg when the file has it, and otherwise writes it there with its default
// and description, in BepInEx's "[Section]" and "Key = value" form.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        readonly string path;
        readonly Dictionary<(string, string), string> stored = new();
        readonly List<ConfigEntryBase> entries = new();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath;
            string section = "";
            if (!File.Exists(path))
            {
                if (saveOnInit) Save();
                return;
            }
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith('[') && line.EndsWith(']')) section = line[1..^1];
                else if (!line.StartsWith('#') && equals > 0) stored[(section, line[..equals].Trim())] = line[(equals + 1)..].Trim();
            }
        }

        /// <summary>Binding a key again gives the entry already bound.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            if (entries.OfType<ConfigEntry<T>>().FirstOrDefault(e => e.Section == section && e.Key == key) is { } bound) return bound;
            var entry = new ConfigEntry<T>(section, key, defaultValue, description);
            entries.Add(entry);
            // Text that does not parse throws here, and Convert.ChangeType cannot make an enum.
            // BepInEx instead logs a warning and keeps the default.
            if (stored.TryGetValue((section, key), out string text)) entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            else Save();
            return entry;
        }

        static string Text(object value) => value is bool b ? (b ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);

        /// <summary>Writes every bound entry, and those the file holds that nothing bound yet.</summary>
        public void Save()
        {
            var blocks = entries.Select(e => (e.Section, e.Key, $"## {e.Description.Replace("\n", "\n## ")}\n# Setting type: {e.SettingType.Name}\n# Default value: {Text(e.DefaultValue)}\n{e.Key} = {Text(e.BoxedValue)}\n"))
                .Concat(stored.Where(s => !entries.Any(e => (e.Section, e.Key) == s.Key)).Select(s => (s.Key.Item1, s.Key.Item2, $"{s.Key.Item2} = {s.Value}\n")));
            var text = new StringBuilder();
            foreach (var section in blocks.GroupBy(b => b.Item1).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                text.Append($"[{section.Key}]\n\n");
                foreach (var block in section.OrderBy(b => b.Item2, StringComparer.Ordinal)) text.Append(block.Item3).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }
    }

    public abstract class ConfigEntryBase
    {
        public string Section { get; protected set; }
        public string Key { get; protected set; }
        public string Description { get; protected set; }
        public object DefaultValue { get; protected set; }
        public abstract Type SettingType { get; }
        public abstract object BoxedValue { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        /// <summary>
        /// A plain property: setting it neither saves the file nor raises SettingChanged. In
        /// BepInEx, setting Value raises that event and saves the file when SaveOnConfigSet is on,
        /// which it is by default.
        /// </summary>
        public T Value { get; set; }

        public override Type SettingType => typeof(T);

        public override object BoxedValue => Value;

        internal ConfigEntry(string section, string key, T defaultValue, string description)
        {
            Section = section;
            Key = key;
            Description = description;
            DefaultValue = Value = defaultValue;
        }
    }
}
