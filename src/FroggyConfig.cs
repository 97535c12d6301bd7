/*
 * Binds the plugin's config entries and reads the data file that ships beside the plugin's DLL.
 * The balance entries are admin-only, so Jotunn syncs them from the server; VerboseLog stays
 * local. LoadShippedData parses the JSON into nested Dictionary<string, object> and List<object>
 * of double, bool and string values, the shape JsonExt reads, and GetDomain hands out one of its
 * top-level domains, keyed by prefab name.
 */
using BepInEx.Configuration;
using Jotunn.Configs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace FroggyMod
{
    /// <summary>
    /// One instance holds every entry and the parsed data; LoadShippedData can be called again and
    /// replaces the data each time.
    /// </summary>
    public class FroggyConfig
    {
        public const string DataFileName = "FroggyData.json";

        /// <summary>
        /// The folder of the plugin's DLL, where the data file is looked for.
        /// </summary>
        public readonly string ConfigDir;
        public readonly ConfigEntry<bool> VerboseLog;
        public readonly ConfigEntry<bool> Creatures;
        public readonly ConfigEntry<float> WeaponDamageMultiplier;
        public readonly ConfigEntry<bool> WeaponPerLevel;
        public readonly ConfigEntry<bool> ArmorMovement;
        public readonly ConfigEntry<bool> RemoveMultiplayerScaling;
        public readonly ConfigEntry<bool> PlayerHealth;
        public readonly ConfigEntry<float> PlayerBaseHP;
        public readonly ConfigEntry<bool> PortalWood;
        public readonly ConfigEntry<bool> PortalStone;
        public readonly ConfigEntry<string> PortalReplaceItem;
        public readonly ConfigEntry<string> PortalNewItem;
        public readonly ConfigEntry<int> PortalNewAmount;

        /// <summary>
        /// Starts empty so that GetDomain works before any load.
        /// </summary>
        private Dictionary<string, object> _data = new Dictionary<string, object>();

        public FroggyConfig(ConfigFile config, string pluginLocation)
        {
            ConfigDir = Path.GetDirectoryName(pluginLocation);
            // Bound without the admin-only tag, so a server sync never writes it, even when the
            // server's values name VerboseLog.
            VerboseLog = config.Bind("General", "VerboseLog", false, new ConfigDescription("Log additional detail"));
            Creatures = Synced(config, "Balance", "Creatures", true, "Set creature health from the data file, on prefabs and at spawn");
            // Values of 0 or less are read as 1 by the weapon pass: with 0, a sword's 60 slash
            // from the data stays 60.
            WeaponDamageMultiplier = Synced(config, "Balance", "WeaponDamageMultiplier", 1f, "Multiplier on weapon damage from the data file (0 or less counts as 1)");
            WeaponPerLevel = Synced(config, "Balance", "WeaponPerLevel", true, "Take weapon damage per upgrade level from the data file");
            ArmorMovement = Synced(config, "Balance", "ArmorMovement", true, "Take the armor movement modifier from the data file");
            RemoveMultiplayerScaling = Synced(config, "Balance", "RemoveMultiplayerScaling", true, "Remove the enemy health and damage scaling per extra player");
            PlayerHealth = Synced(config, "Player", "PlayerHealth", true, "Set the player's base health");
            PlayerBaseHP = Synced(config, "Player", "PlayerBaseHP", 40f, "The player's base health");
            PortalWood = Synced(config, "Portal", "PortalWood", true, "Change the wood portal's recipe");
            PortalStone = Synced(config, "Portal", "PortalStone", false, "Change the stone portal's recipe");
            PortalReplaceItem = Synced(config, "Portal", "PortalReplaceItem", "SurtlingCore", "Item replaced in the portal recipes");
            PortalNewItem = Synced(config, "Portal", "PortalNewItem", "Resin", "Item put in its place");
            PortalNewAmount = Synced(config, "Portal", "PortalNewAmount", 10, "Amount of the new item");
        }

        private static ConfigEntry<T> Synced<T>(ConfigFile config, string section, string key, T value, string description)
        {
            // IsAdminOnly in the tags marks the entry for Jotunn's sync; no range of acceptable
            // values is set.
            return config.Bind(section, key, value, new ConfigDescription(description, null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
        }

        /// <summary>
        /// A missing or broken file logs a warning and leaves every domain empty.
        /// </summary>
        public void LoadShippedData()
        {
            string path = Path.Combine(ConfigDir, DataFileName);
            // Cleared before reading, so a failed read leaves all domains empty instead of keeping
            // an earlier load's data.
            _data = new Dictionary<string, object>();
            try
            {
                // DateParseHandling.None keeps date-like text as string tokens; if AsObj gives
                // null for the root, the empty dictionary stays.
                using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })
                    _data = ToPlain(JToken.ReadFrom(reader)).AsObj() ?? _data;
            }
            catch (Exception e)
            {
                // A missing file, an unreadable path and invalid JSON all end here; the return
                // skips the count line.
                FroggyPlugin.Log.LogWarning("[FroggyMod] data file " + path + " not read, no data applied: " + e.Message);
                return;
            }
            var counts = new List<string>();
            // One count per top-level key, its number of entries, as in "attacks 1, creatures 2";
            // a key for which Obj gives null counts 0.
            foreach (var kv in _data) counts.Add(kv.Key + " " + GetDomain(kv.Key).Count);
            FroggyPlugin.Log.LogInfo("[FroggyMod] data file read: " + string.Join(", ", counts));
        }

        /// <summary>
        /// Recursive: an object or array converts each member in turn, to any depth.
        /// </summary>
        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new Dictionary<string, object>();
                    foreach (var p in ((JObject)token).Properties()) obj[p.Name] = ToPlain(p.Value);
                    return obj;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in token) list.Add(ToPlain(item));
                    return list;
                case JTokenType.Integer:
                case JTokenType.Float:
                    // Integers and floats both become double, so 20 reads back as 20.0 and readers
                    // deal with one numeric type.
                    return (double)token;
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Null:
                    // A JSON null becomes a null value under its key, not a missing key.
                    return null;
                default:
                    // Strings, and any other token type, go through the string cast.
                    return (string)token;
            }
        }

        public Dictionary<string, object> GetDomain(string name)
        {
            // An absent domain gives a new empty dictionary, so callers loop over it without a
            // null check; adding to that dictionary does not change _data.
            return _data.Obj(name) ?? new Dictionary<string, object>();
        }
    }
}
