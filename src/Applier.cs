/*
 * Runs every data-driven pass in one go and holds what the passes share: the damage text, the
 * damage rewrite from a JSON entry, the verbose log and the one summary line each pass ends with.
 */
using FroggyMod.Patches;
using System.Collections.Generic;

namespace FroggyMod
{
    public static class Applier
    {
        public static void ApplyAll(string reason, bool synced)
        {
            FroggyPlugin.Log.LogInfo("[FroggyMod] applying data (" + reason + (synced ? ", after config sync" : "") + ")");
            AttackPatch.Apply();
            ItemPatch.ApplyWeapons();
            ItemPatch.ApplyArmor();
            ItemPatch.ApplyShields();
            ItemPatch.ApplyFood();
            if (FroggyPlugin.Cfg.Creatures.Value) CreaturePatch.Apply();
            // PlayerPatch.Apply does not check the toggle itself.
            if (FroggyPlugin.Cfg.PlayerHealth.Value) PlayerPatch.Apply();
            MultiplayerPatch.Apply();
            // RecipePatch.Apply needs ObjectDB.instance to be set.
            if (ObjectDB.instance != null) RecipePatch.Apply();
        }

        /// <summary>
        /// The non-zero damage types, as in "blunt 20, fire 60".
        /// </summary>
        public static string Describe(HitData.DamageTypes d)
        {
            var parts = new List<string>();
            Add(parts, "blunt", d.m_blunt);
            Add(parts, "slash", d.m_slash);
            Add(parts, "pierce", d.m_pierce);
            Add(parts, "chop", d.m_chop);
            Add(parts, "pickaxe", d.m_pickaxe);
            Add(parts, "fire", d.m_fire);
            Add(parts, "frost", d.m_frost);
            Add(parts, "lightning", d.m_lightning);
            Add(parts, "poison", d.m_poison);
            Add(parts, "spirit", d.m_spirit);
            return string.Join(", ", parts);
        }

        private static void Add(List<string> parts, string name, float value)
        {
            if (value != 0f) parts.Add(string.Format("{0} {1:0.#}", name, value));
        }

        /// <summary>
        /// Each type that the entry names is set, and the others keep their value. A null entry
        /// returns the value unchanged.
        /// </summary>
        public static HitData.DamageTypes ApplyDamages(HitData.DamageTypes d, Dictionary<string, object> entry)
        {
            if (entry == null) return d;
            d.m_blunt = entry.Num("blunt", d.m_blunt);
            d.m_slash = entry.Num("slash", d.m_slash);
            d.m_pierce = entry.Num("pierce", d.m_pierce);
            d.m_chop = entry.Num("chop", d.m_chop);
            d.m_pickaxe = entry.Num("pickaxe", d.m_pickaxe);
            d.m_fire = entry.Num("fire", d.m_fire);
            d.m_frost = entry.Num("frost", d.m_frost);
            d.m_lightning = entry.Num("lightning", d.m_lightning);
            d.m_poison = entry.Num("poison", d.m_poison);
            d.m_spirit = entry.Num("spirit", d.m_spirit);
            return d;
        }

        public static void Verbose(string text)
        {
            if (FroggyPlugin.Cfg.VerboseLog.Value) FroggyPlugin.Log.LogInfo("[FroggyMod] " + text);
        }

        public static void Summary(string domain, int count, List<string> missing, string extra)
        {
            string line = string.Format("[FroggyMod] {0}: {1} applied", domain, count);
            if (missing != null && missing.Count > 0) line += string.Format(", {0} missing ({1})", missing.Count, string.Join(", ", missing));
            if (!string.IsNullOrEmpty(extra)) line += "; " + extra;
            FroggyPlugin.Log.LogInfo(line);
        }
    }
}
