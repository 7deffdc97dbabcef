// stand-in for BepInEx: attributes, paths, logger, a config file on disk
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public enum DependencyFlags { HardDependency = 1 }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public BepInDependency(string DependencyGUID, DependencyFlags Flags) { }
    }

    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { }
    }

    public static class Paths
    {
        // set by the host
        public static string ConfigPath;
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger = new ManualLogSource();
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource { }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        /// <summary>
        /// A plain field here: setting it neither raises SettingChanged nor saves the file, both of
        /// which BepInEx's Value setter does by default.
        /// </summary>
        public T Value;
    }

    // a [section] / key = value file: read when opened, written again on each bind
    public class ConfigFile
    {
        readonly string path;
        readonly List<string[]> entries = new List<string[]>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath.Replace('\\', Path.DirectorySeparatorChar);
            var section = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                var text = line.Trim();
                var equals = text.IndexOf('=');
                if (text.StartsWith("[")) section = text.Trim('[', ']');
                else if (equals > 0 && !text.StartsWith("#")) entries.Add(new[] { section, text.Substring(0, equals).Trim(), text.Substring(equals + 1).Trim(), "" });
            }
            if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = entries.Find(e => e[0] == section && e[1] == key);
            if (entry == null) entries.Add(entry = new[] { section, key, Convert.ToString(defaultValue, CultureInfo.InvariantCulture), "" });
            entry[3] = description;
            Save();
            // Each call returns a new entry parsed from the stored text; BepInEx returns the
            // existing ConfigEntry when a key is bound again.
            return new ConfigEntry<T> { Value = (T)Convert.ChangeType(entry[2], typeof(T), CultureInfo.InvariantCulture) };
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, entries.GroupBy(e => e[0]).SelectMany(s => new[] { "[" + s.Key + "]", "" }.Concat(s.SelectMany(e => new[] { "## " + e[3], e[1] + " = " + e[2], "" }))));
        }
    }
}
