/*
 * Apply captures the game's per-player health and damage scale values the first time it sees a
 * Game. It then writes either 0 or those captured values, depending on RemoveMultiplayerScaling.
 * The parameterless overload does nothing until a Game exists. The Game.Awake postfix applies the
 * setting to each Game as it wakes.
 */
using HarmonyLib;

namespace FroggyMod.Patches
{
    // Removes vanilla per-extra-player enemy scaling: sets the game's per-player health and
    // damage scale fields to 0 when enabled, restores the captured vanilla values otherwise.
    public static class MultiplayerPatch
    {
        private static float? _vanillaHealth;
        private static float? _vanillaDamage;

        public static void Apply()
        {
            var game = Game.instance;
            if (game == null)
            {
                FroggyPlugin.Log.LogInfo("[FroggyMod] multiplayer scaling: no Game instance yet, applied on Game.Awake");
                return;
            }
            Apply(game);
        }

        public static void Apply(Game game)
        {
            // The values are captured only once. Because of this, a later call made after they
            // were set to 0 does not record 0 as vanilla, and turning the toggle off still
            // restores the original values.
            if (_vanillaHealth == null)
            {
                _vanillaHealth = game.m_healthScalePerPlayer;
                _vanillaDamage = game.m_damageScalePerPlayer;
            }
            bool remove = FroggyPlugin.Cfg.RemoveMultiplayerScaling.Value;
            game.m_healthScalePerPlayer = remove ? 0f : _vanillaHealth.Value;
            game.m_damageScalePerPlayer = remove ? 0f : _vanillaDamage.Value;
            // P0 prints a fraction as a whole percentage in the current culture, so 0.3 shows as
            // roughly "30%".
            Applier.Summary("multiplayer scaling", 1, null,
                remove ? string.Format("per extra player: health +0 %, damage +0 % (vanilla +{0:P0} / +{1:P0})", _vanillaHealth.Value, _vanillaDamage.Value)
                       : string.Format("vanilla kept: health +{0:P0}, damage +{1:P0} per extra player", game.m_healthScalePerPlayer, game.m_damageScalePerPlayer));
        }

        // Re-apply after Game.Awake.
        [HarmonyPatch(typeof(Game), "Awake")]
        private static class Game_Awake
        {
            [HarmonyPostfix]
            private static void Postfix(Game __instance)
            {
                if (FroggyPlugin.Cfg == null) return;
                Apply(__instance);
            }
        }
    }
}
