/*
 * Writes the configured base HP to the Player prefab, and to the local player when one exists. A
 * Player.Awake postfix sets the value on each Player as it wakes, but only while PlayerHealth is
 * on; Apply itself does not check that toggle.
 */
using HarmonyLib;

namespace FroggyMod.Patches
{
    // Character base health (Player.m_baseHP).
    public static class PlayerPatch
    {
        public static void Apply()
        {
            var player = PrefabIndex.FindComponent<Player>("Player");
            if (player != null)
            {
                player.m_baseHP = FroggyPlugin.Cfg.PlayerBaseHP.Value;
                Applier.Summary("player", 1, null, string.Format("base HP {0:0.#}", player.m_baseHP));
            }
            else
            {
                FroggyPlugin.Log.LogInfo("[FroggyMod] player: prefab not indexed yet, Awake patch will set base HP");
            }
            // The local player has already woken, so the Awake postfix has passed and its value is
            // set here directly.
            if (Player.m_localPlayer != null)
                Player.m_localPlayer.m_baseHP = FroggyPlugin.Cfg.PlayerBaseHP.Value;
        }

        [HarmonyPatch(typeof(Player), "Awake")]
        private static class Player_Awake
        {
            [HarmonyPostfix]
            private static void Postfix(Player __instance)
            {
                if (FroggyPlugin.Cfg != null && FroggyPlugin.Cfg.PlayerHealth.Value)
                    __instance.m_baseHP = FroggyPlugin.Cfg.PlayerBaseHP.Value;
            }
        }
    }
}
