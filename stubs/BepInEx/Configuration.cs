// Stand-in for BepInEx.Configuration (BepInEx can't be had here): a config file of "[Section]" and
// "Key = value" lines. Bind takes the file's value or the default, and writes every bound entry,
// with its description, back to the file.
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
        private readonly Dictionary<(string Section, string Key), string> _values = new Dictionary<(string, string), string>();
        private readonly Dictionary<(string Section, string Key), ConfigEntryBase> _entries = new Dictionary<(string, string), ConfigEntryBase>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            string section = "";

            foreach (string line in File.Exists(configPath) ? File.ReadLines(configPath).Select(line => line.Trim()) : Enumerable.Empty<string>())
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line[1..^1];
                }
                else if (!line.StartsWith("#") && line.Contains('='))
                {
                    string[] pair = line.Split('=', 2);
                    _values[(section, pair[0].Trim())] = pair[1].Trim();
                }
            }

            if (saveOnInit)
            {
                Save();
            }
        }

        public string ConfigFilePath { get; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) => Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            if (!_entries.TryGetValue((section, key), out ConfigEntryBase entry))
            {
                T value = _values.TryGetValue((section, key), out string text) ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
                entry = _entries[(section, key)] = new ConfigEntry<T>(value, configDescription);
                Save();
            }

            return (ConfigEntry<T>)entry;
        }

        /// <summary>
        /// Only bound entries are written. Unlike BepInEx, which keeps orphaned entries in the
        /// file, lines read but never bound are dropped at the next save.
        /// </summary>
        private void Save()
        {
            var text = new StringBuilder();

            foreach (IGrouping<string, KeyValuePair<(string Section, string Key), ConfigEntryBase>> section in _entries.GroupBy(entry => entry.Key.Section))
            {
                text.AppendLine($"[{section.Key}]").AppendLine();

                foreach (KeyValuePair<(string Section, string Key), ConfigEntryBase> entry in section)
                {
                    text.AppendLine($"## {entry.Value.Description.Description}");
                    text.AppendLine($"{entry.Key.Key} = {Convert.ToString(entry.Value.BoxedValue, CultureInfo.InvariantCulture)}").AppendLine();
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            File.WriteAllText(ConfigFilePath, text.ToString());
        }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigDescription description)
        {
            Description = description;
        }

        public ConfigDescription Description { get; }

        public abstract object BoxedValue { get; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        internal ConfigEntry(T value, ConfigDescription description) : base(description)
        {
            Value = value;
        }

        /// <summary>
        /// Setting Value here only stores it. In BepInEx a change raises SettingChanged and saves
        /// the file.
        /// </summary>
        public T Value { get; set; }

        public override object BoxedValue => Value;
    }

    public class ConfigDescription
    {
        /// <summary>
        /// acceptableValues is dropped, so bound values are never clamped to a range as BepInEx
        /// does.
        /// </summary>
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public abstract class AcceptableValueBase
    {
    }
}
