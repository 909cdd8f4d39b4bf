// Stand-in for the BepInEx mod loader, which can't be had here: only the members the plug-in calls.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public class BepInPlugin(string guid, string name, string version) : Attribute
    {
        public string GUID = guid, Name = name, Version = version;
    }

    public abstract class BaseUnityPlugin
    {
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile($"BepInEx/config/{info.GUID}.cfg");
        }

        protected ManualLogSource Logger { get; }
        protected ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        /// <summary>
        /// Writes only to standard output, whereas BepInEx hands each message to its log listeners.
        /// </summary>
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");

        public void LogDebug(object data) => Console.WriteLine($"[Debug  :{sourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile(string configFilePath)
    {
        // Reads `key = value` under [section]; a missing key is written with its description and default.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            string current = null, value = null;
            foreach (var line in File.Exists(configFilePath) ? File.ReadAllLines(configFilePath) : [])
                if (line.Trim().StartsWith('['))
                    current = line.Trim().Trim('[', ']');
                else if (current == section && line.Split('=', 2) is [var k, var v] && k.Trim() == key)
                    value = v.Trim();
            if (value == null)
            {
                value = Convert.ToString(defaultValue, CultureInfo.InvariantCulture);
                Directory.CreateDirectory(Path.GetDirectoryName(configFilePath));
                File.AppendAllText(configFilePath, $"{(current == section ? "" : $"[{section}]\n")}\n## {description}\n{key} = {value}\n");
            }
            return new ConfigEntry<T> { Value = (T)(typeof(T).IsEnum ? Enum.Parse(typeof(T), value) : Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)) };
        }
    }

    public class ConfigEntry<T>
    {
        /// <summary>
        /// Setting Value here only stores it; in BepInEx it also raises SettingChanged and, by
        /// default, saves the config file.
        /// </summary>
        public T Value { get; set; }
    }
}
