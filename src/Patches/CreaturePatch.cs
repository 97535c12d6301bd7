/*
 * Reads a health value per creature prefab from the "creatures" domain and writes it to that
 * prefab's Character. It also keeps a name-to-health map in Health. A prefix on Character.Awake
 * copies the mapped value onto each non-player instance as it wakes, so spawned instances get it
 * too. Apply rebuilds the map from scratch each time it runs.
 */
using HarmonyLib;
using System.Collections.Generic;

namespace FroggyMod.Patches
{
    // Creature health. Instances are also patched at spawn time via a prefab name -> health cache.
    public static class CreaturePatch
    {
        public static readonly Dictionary<string, float> Health = new Dictionary<string, float>();

        public static void Apply()
        {
            var creatures = FroggyPlugin.Cfg.GetDomain("creatures");
            // The map is cleared so that creatures removed from the config stop being changed at
            // spawn.
            Health.Clear();
            int n = 0;
            var missing = new List<string>();

            foreach (var kv in creatures)
            {
                var o = kv.Value.AsObj();
                if (o == null || !o.Has("health")) continue;
                float health = o.Num("health");
                // The value is cached even when the prefab is not found below, so the spawn prefix
                // still sets it on instances.
                Health[kv.Key] = health;

                var ch = PrefabIndex.FindComponent<Character>(kv.Key);
                if (ch == null) { missing.Add(kv.Key); continue; }
                Applier.Verbose(string.Format("{0}: health {1:0.#} -> {2:0.#}", kv.Key, ch.m_health, health));
                ch.m_health = health;
                n++;
            }

            Applier.Summary("creatures", n, missing, null);
        }

        [HarmonyPatch(typeof(Character), "Awake")]
        private static class Character_Awake
        {
            [HarmonyPrefix]
            private static void Prefix(Character __instance)
            {
                // Nothing happens while the config is not yet built, while the Creatures toggle is
                // off, or while the map is empty.
                if (FroggyPlugin.Cfg == null || !FroggyPlugin.Cfg.Creatures.Value || Health.Count == 0) return;
                if (__instance is Player) return;
                string name = Utils.GetPrefabName(__instance.gameObject);
                float v;
                if (Health.TryGetValue(name, out v)) __instance.m_health = v;
            }
        }
    }
}
