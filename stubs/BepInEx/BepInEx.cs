// Stand-in for BepInEx 5: plugin attributes, the plugin base class, the chainloader that loads the
// plugin classes it is given (dependencies first), and logging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = new Version(Version);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public string DependencyGUID { get; }
        public DependencyFlags Flags { get; }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
            this.DependencyGUID = DependencyGUID;
            this.Flags = Flags;
        }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
    }

    public static class Paths
    {
        /// <summary>The folder of the settings files, one per plugin GUID.</summary>
        public static string ConfigPath = Path.Combine(Environment.CurrentDirectory, "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public PluginInfo Info { get; }
        public ConfigFile Config { get; }
        public ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            // A type without BepInPlugin fails here with a NullReferenceException, where BepInEx
            // throws an InvalidOperationException that says the attribute is missing.
            var metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Info = Chainloader.PluginInfos.TryGetValue(metadata.GUID, out var info) ? info : new PluginInfo { Metadata = metadata };
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"), false);
            Logger = Logging.Logger.CreateLogSource(metadata.Name);
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new();

        static readonly ManualLogSource log = Logger.CreateLogSource("BepInEx");

        /// <summary>Loads each plugin class after the plugins it depends on: a GameObject with the
        /// plugin component, so that its Awake runs. A plugin whose hard dependency is missing is
        /// skipped.</summary>
        public static void Load(params Type[] pluginTypes)
        {
            foreach (Type type in pluginTypes) Load(type, pluginTypes);
        }

        static bool Load(Type type, Type[] pluginTypes)
        {
            var metadata = type.GetCustomAttribute<BepInPlugin>();
            if (PluginInfos.ContainsKey(metadata.GUID)) return true;
            foreach (var dependency in type.GetCustomAttributes<BepInDependency>())
            {
                Type found = pluginTypes.FirstOrDefault(t => t.GetCustomAttribute<BepInPlugin>().GUID == dependency.DependencyGUID);
                if ((found == null || !Load(found, pluginTypes)) && dependency.Flags == BepInDependency.DependencyFlags.HardDependency)
                {
                    log.LogError($"Could not load [{metadata.Name}] because it needs [{dependency.DependencyGUID}]");
                    return false;
                }
            }
            var info = new PluginInfo { Metadata = metadata };
            PluginInfos[metadata.GUID] = info;
            log.LogInfo($"Loading [{metadata.Name} {metadata.Version}]");
            try
            {
                new GameObject(metadata.Name).AddComponent(type);
            }
            catch (Exception e)
            {
                log.LogError($"Error loading [{metadata.Name}]: {e}");
                return false;
            }
            return true;
        }
    }
}

namespace BepInEx.Logging
{
    public enum LogLevel { Fatal, Error, Warning, Message, Info, Debug }

    public class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName) => SourceName = sourceName;

        /// <summary>
        /// Writes straight to the console, where BepInEx hands each message to its registered log
        /// listeners, such as the console and the log file.
        /// </summary>
        public void Log(LogLevel level, object data) => Console.WriteLine($"[{level,-7}:{SourceName,10}] {data}");

        public void LogError(object data) => Log(LogLevel.Error, data);

        public void LogInfo(object data) => Log(LogLevel.Info, data);
    }

    public static class Logger
    {
        public static ManualLogSource CreateLogSource(string sourceName) => new(sourceName);
    }
}
