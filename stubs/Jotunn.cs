/*
 * Stand-in for Jotunn, the modding library whose config sync the plugin listens to: its GUID, the
 * network compatibility attribute, the admin-only flag on config entries and the sync itself. A
 * host raises a sync with SynchronizationManager.Synchronize, as a server's config arriving would:
 * the admin-only entries it names are written first, then OnConfigurationSynchronized fires.
 */
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using Jotunn.Configs;

namespace Jotunn
{
    public class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }
}

namespace Jotunn.Configs
{
    public class ConfigurationManagerAttributes
    {
        public bool? IsAdminOnly { get; set; }
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { EveryoneMustHaveMod }

    public enum VersionStrictness { Minor }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public NetworkCompatibilityAttribute(CompatibilityLevel level, VersionStrictness versionStrictness) { }
    }
}

namespace Jotunn.Managers
{
    public class ConfigurationSynchronizationEventArgs : EventArgs
    {
        public ConfigurationSynchronizationEventArgs(bool initialSynchronization) { InitialSynchronization = initialSynchronization; }

        public bool InitialSynchronization { get; }
    }

    public static class SynchronizationManager
    {
        public static event EventHandler<ConfigurationSynchronizationEventArgs> OnConfigurationSynchronized;

        // The server's values, keyed by entry key; a key of an entry that is not admin-only is
        // not synced and is left alone.
        public static void Synchronize(ConfigFile config, IDictionary<string, object> values, bool initial)
        {
            foreach (var entry in config.Entries)
            {
                object value;
                if (!values.TryGetValue(entry.Key, out value) || !IsAdminOnly(entry)) continue;
                entry.BoxedValue = value;
            }
            var handler = OnConfigurationSynchronized;
            if (handler != null) handler(null, new ConfigurationSynchronizationEventArgs(initial));
        }

        private static bool IsAdminOnly(ConfigEntryBase entry)
        {
            foreach (var tag in entry.Description.Tags)
                if (tag is ConfigurationManagerAttributes && ((ConfigurationManagerAttributes)tag).IsAdminOnly == true) return true;
            return false;
        }
    }
}
