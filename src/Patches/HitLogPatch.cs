/*
 * Two patches share the two static fields. The prefix on Character.RPC_Damage handles hits on the
 * local player: it records the attacker label and the raw total, then logs them with the per-type
 * damage and body armor. The postfix on Player.OnDamaged logs the hit total at that point and the
 * player's health, next to the values the prefix stored last. Both do nothing unless VerboseLog is
 * on.
 */
using HarmonyLib;

namespace FroggyMod.Patches
{
    // Live balance reporting: with Log additional detail on, each hit that reaches the local
    // player is logged with the attacker, the raw damage, the incoming per-type damage, the
    // player's armor and the damage after armor/resists.
    public static class HitLogPatch
    {
        /// <summary>
        /// "?" and 0 are what the postfix shows until a prefix has stored a hit.
        /// </summary>
        private static float _lastRaw;
        private static string _lastSource = "?";

        [HarmonyPatch(typeof(Character), "RPC_Damage")]
        private static class Character_RPC_Damage
        {
            [HarmonyPrefix]
            private static void Prefix(Character __instance, HitData hit)
            {
                if (FroggyPlugin.Cfg == null || !FroggyPlugin.Cfg.VerboseLog.Value) return;
                var player = __instance as Player;
                if (player == null || player != Player.m_localPlayer || hit == null) return;

                var attacker = hit.GetAttacker();
                // The label reads like "Troll lvl2". Level 1 adds no suffix, and a hit with no
                // attacker is labelled "world".
                string source = attacker != null
                    ? Utils.GetPrefabName(attacker.gameObject) + (attacker.GetLevel() > 1 ? string.Format(" lvl{0}", attacker.GetLevel()) : "")
                    : "world";
                _lastSource = source;
                _lastRaw = hit.GetTotalDamage();
                FroggyPlugin.Log.LogInfo(string.Format("[FroggyMod] hit on player from {0}: raw {1:0.##} [{2}], player armor {3:0.#}",
                    source, _lastRaw, Applier.Describe(hit.m_damage), player.GetBodyArmor()));
            }
        }

        [HarmonyPatch(typeof(Player), "OnDamaged")]
        private static class Player_OnDamaged
        {
            [HarmonyPostfix]
            private static void Postfix(Player __instance, HitData hit)
            {
                if (FroggyPlugin.Cfg == null || !FroggyPlugin.Cfg.VerboseLog.Value) return;
                if (__instance != Player.m_localPlayer || hit == null) return;
                // The hit total is read as it stands when OnDamaged runs, and printed next to the
                // source and raw value from the most recent prefix.
                FroggyPlugin.Log.LogInfo(string.Format("[FroggyMod]   -> after armor/resists: {0:0.##} (from {1}, raw {2:0.##}), player HP {3:0.#}/{4:0.#}",
                    hit.GetTotalDamage(), _lastSource, _lastRaw, __instance.GetHealth(), __instance.GetMaxHealth()));
            }
        }
    }
}
