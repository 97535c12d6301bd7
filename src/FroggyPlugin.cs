/*
 * BepInEx entry point. On load it builds the config, reads the shipped data, applies every Harmony
 * patch in the assembly and subscribes to Jotunn's config sync. From then on the data-driven
 * changes are rerun through Applier.ApplyAll in these cases: when ObjectDB or ZNetScene awake,
 * when ObjectDB copies another DB, and when synced config arrives. This way the values are
 * rewritten after each game reload and after each server override. The static Log, Cfg and
 * Instance are read by the patch classes.
 */
using BepInEx;
using HarmonyLib;
using Jotunn.Managers;
using Jotunn.Utils;

namespace FroggyMod
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    public class FroggyPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "froggy.FroggyMod2026";
        public const string PluginName = "FroggyMod2026";
        public const string PluginVersion = "1.0.0";

        public static BepInEx.Logging.ManualLogSource Log;
        public static FroggyConfig Cfg;
        public static FroggyPlugin Instance;

        private Harmony _harmony;

        /// <summary>
        /// Log and Cfg are assigned before PatchAll, so patched game methods that reach into them
        /// find them set.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            Log = Logger;
            Cfg = new FroggyConfig(Config, Info.Location);
            Cfg.LoadShippedData();

            _harmony = new Harmony(PluginGUID);
            _harmony.PatchAll(typeof(FroggyPlugin).Assembly);

            SynchronizationManager.OnConfigurationSynchronized += OnConfigurationSynchronized;

            Log.LogInfo("[FroggyMod] " + PluginName + " " + PluginVersion + " loaded, config dir: " + Cfg.ConfigDir);
        }

        private static void OnConfigurationSynchronized(object sender, ConfigurationSynchronizationEventArgs args)
        {
            // The first sync after connecting is labelled as server config received, and any later
            // sync as a config change.
            Applier.ApplyAll(args.InitialSynchronization ? "server config received" : "config changed", true);
        }

        // Lifecycle hooks that (re)build the data-driven patches.
        [HarmonyPatch]
        private static class Lifecycle
        {
            /// <summary>
            /// Priority.Last runs these postfixes after the other postfixes on the same methods, so
            /// the values written here are the ones left in place.
            /// </summary>
            [HarmonyPatch(typeof(ObjectDB), "Awake"), HarmonyPostfix, HarmonyPriority(Priority.Last)]
            private static void ObjectDB_Awake() { Applier.ApplyAll("ObjectDB.Awake", false); }

            [HarmonyPatch(typeof(ObjectDB), "CopyOtherDB"), HarmonyPostfix, HarmonyPriority(Priority.Last)]
            private static void ObjectDB_CopyOtherDB() { Applier.ApplyAll("ObjectDB.CopyOtherDB", false); }

            [HarmonyPatch(typeof(ZNetScene), "Awake"), HarmonyPostfix, HarmonyPriority(Priority.Last)]
            private static void ZNetScene_Awake() { Applier.ApplyAll("ZNetScene.Awake", false); }
        }
    }
}
