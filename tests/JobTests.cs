/*
 * One short test a job of the plugin, through FroggyPlugin as example/ loads it: each builds its
 * own small world, wakes it so that the plugin's hooks apply the data, and asserts the values
 * that the job writes and the lines that it logs.
 */
using FroggyMod.Patches;
using HarmonyLib;
using Jotunn.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace FroggyMod.Tests
{
    public class JobTests
    {
        [Fact]
        public void Load_BindsConfigReadsDataFileAndPatchesTheGame()
        {
            Assert.Contains("[FroggyMod] FroggyMod2026 1.0.0 loaded, config dir: " + World.LoadedCfg.ConfigDir, World.LoadLog);
            // Six domains with their entry counts; creatures holds two, Troll and Greydwarf, which
            // later tests meet as one prefab and one missing.
            Assert.Contains("[FroggyMod] data file read: attacks 1, creatures 2, weapons 1, armor 1, shields 1, food 1", World.LoadLog);
            // One per Bind in FroggyConfig; the stub's Bind appends on every call, so binding an
            // entry twice would raise this count.
            Assert.Equal(13, World.Plugin.Config.Entries.Count());
            // Checks that ObjectDB.Awake carries a postfix whose owner is the plugin's GUID, the
            // id its Harmony instance was made with.
            var patches = Harmony.GetPatchInfo(AccessTools.Method(typeof(ObjectDB), "Awake"));
            Assert.Contains(patches.Postfixes, p => p.owner == FroggyPlugin.PluginGUID);
        }

        [Fact]
        public void Reapply_OnEachLifecycleHook()
        {
            var w = new World();
            var sword = w.Item("SwordIron");
            // Each hook starts from a slash of 1, so a 60 afterwards shows that this hook, and not
            // an earlier one, applied the data.
            Action<string, Action> check = (reason, hook) =>
            {
                sword.m_damages.m_slash = 1;
                Assert.Contains("[FroggyMod] applying data (" + reason + ")", World.Capture(hook));
                Assert.Equal(60, sword.m_damages.m_slash);
            };
            check("ObjectDB.Awake", () => w.Db.gameObject.SetActive(true));
            check("ZNetScene.Awake", () => w.Scene.gameObject.SetActive(true));
            check("ObjectDB.CopyOtherDB", () => w.Db.CopyOtherDB(w.Db));
        }

        [Fact]
        public void Reapply_OnConfigSync_LabelsFirstAndLater()
        {
            var w = new World();
            var sword = w.Item("SwordIron");
            w.Wake();
            // VerboseLog is not admin-only, so the sync skips it; WeaponDamageMultiplier's 2.0 is
            // converted from double to float.
            string log = World.Capture(() => SynchronizationManager.Synchronize(w.Config,
                new Dictionary<string, object> { { "WeaponDamageMultiplier", 2.0 }, { "VerboseLog", true } }, true));
            Assert.Contains("[FroggyMod] applying data (server config received, after config sync)", log);
            // 60 slash from the data times 2.
            Assert.Equal(120, sword.m_damages.m_slash);
            Assert.False(World.Cfg.VerboseLog.Value);

            log = World.Capture(() => SynchronizationManager.Synchronize(w.Config, new Dictionary<string, object> { { "WeaponDamageMultiplier", 1.0 } }, false));
            Assert.Contains("[FroggyMod] applying data (config changed, after config sync)", log);
            // Back to 60, not 120: each pass starts again from the data's value rather than
            // scaling the current one.
            Assert.Equal(60, sword.m_damages.m_slash);
        }

        /// <summary>
        /// The aoe prefab is found three ways: by name in the scene's prefabs, as the attack
        /// projectile itself, or as that projectile's m_spawnOnHit.
        /// </summary>
        [Theory]
        [InlineData("index")]
        [InlineData("projectile")]
        [InlineData("spawnOnHit")]
        public void Attacks_SetDamagesForceAndAoe(string aoeHolder)
        {
            var w = new World();
            var staff = w.Item("StaffFireball");
            var explosion = new GameObject("staff_fireball_explosion");
            var aoe = explosion.AddComponent<Aoe>();
            if (aoeHolder == "index") w.Scene.m_prefabs.Add(explosion);
            if (aoeHolder == "projectile") staff.m_attack.m_attackProjectile = explosion;
            if (aoeHolder == "spawnOnHit")
            {
                staff.m_attack.m_attackProjectile = new GameObject("staff_fireball_projectile");
                staff.m_attack.m_attackProjectile.AddComponent<Projectile>().m_spawnOnHit = explosion;
            }

            Assert.Contains("[FroggyMod] attacks: 1 applied; 1 aoe applied", w.Wake());
            Assert.Equal(20, staff.m_damages.m_blunt);
            Assert.Equal(60, staff.m_damages.m_fire);
            Assert.Equal(30, staff.m_attackForce);
            // The expected values come from the staff's entry in the test data file.
            Assert.Equal(80, aoe.m_damage.m_fire);
        }

        [Fact]
        public void Attacks_MissingAoe_SkipsOnlyTheAoe()
        {
            var w = new World();
            var staff = w.Item("StaffFireball");
            // No Aoe anywhere: only the aoe is counted missing, and the staff's own damages are
            // still written.
            Assert.Contains("[FroggyMod] attacks: 1 applied; 0 aoe applied, 1 aoe missing (staff_fireball_explosion)", w.Wake());
            Assert.Equal(60, staff.m_damages.m_fire);
        }

        [Fact]
        public void Creatures_SetPrefabAndSpawnedHealth_NotAtSpawnWhenOff()
        {
            var w = new World();
            var prefab = w.Prefab("Troll").AddComponent<Character>();
            prefab.m_health = 600;
            Assert.Contains("[FroggyMod] creatures: 1 applied, 1 missing (Greydwarf)", w.Wake());
            // The prefab's 600 is replaced by the data's 1200.
            Assert.Equal(1200, prefab.m_health);
            // A spawned Troll(Clone) starts at 0, and the spawn hook, matching it by the name
            // without (Clone), gives it 1200.
            Assert.Equal(1200, new GameObject("Troll(Clone)").AddComponent<Character>().m_health);

            World.Cfg.Creatures.Value = false;
            // With Creatures off the spawn hook writes nothing, so the new character keeps the
            // field's default of 0; the toggle is read at each spawn.
            Assert.Equal(0, new GameObject("Troll(Clone)").AddComponent<Character>().m_health);
        }

        [Fact]
        public void Weapons_ScaleSheetDamages_ZeroMultiplierIsOne_PerLevelOnlyWhenOn()
        {
            var w = new World();
            var sword = w.Item("SwordIron");
            World.Cfg.WeaponDamageMultiplier.Value = 1.5f;
            // The multiplier is set before the wake, so the first pass already uses it: 60 × 1.5 =
            // 90.
            Assert.Contains("[FroggyMod] weapons: 1 applied; per-level from sheet, x1.5 skill compensation", w.Wake());
            Assert.Equal(90, sword.m_damages.m_slash);
            Assert.Equal(9, sword.m_damagesPerLevel.m_slash);

            // 0 counts as 1, so the next pass writes 60 again.
            World.Cfg.WeaponDamageMultiplier.Value = 0;
            World.Cfg.WeaponPerLevel.Value = false;
            // Marker value: with WeaponPerLevel off the per-level damage is left as it was, so 1
            // stays 1.
            sword.m_damagesPerLevel.m_slash = 1;
            Assert.Contains("[FroggyMod] weapons: 1 applied; per-level vanilla, x1 skill compensation", World.Apply());
            Assert.Equal(60, sword.m_damages.m_slash);
            Assert.Equal(1, sword.m_damagesPerLevel.m_slash);
        }

        [Fact]
        public void Armor_SetsArmor_MovementOnlyWhenOn()
        {
            var w = new World();
            var helmet = w.Item("HelmetBronze");
            helmet.m_armor = 4;
            w.Wake();
            // The test's 4 is replaced by 8; the per-level and movement values come from the same
            // data entry.
            Assert.Equal(8, helmet.m_armor);
            Assert.Equal(2, helmet.m_armorPerLevel);
            Assert.Equal(-0.02f, helmet.m_movementModifier);

            World.Cfg.ArmorMovement.Value = false;
            helmet.m_movementModifier = -0.1f;
            Assert.Contains("[FroggyMod] armor: 1 applied; movement vanilla", World.Apply());
            Assert.Equal(-0.1f, helmet.m_movementModifier);
        }

        [Fact]
        public void Shields_SetBlockValues()
        {
            var w = new World();
            var shield = w.Item("ShieldWood");
            w.Wake();
            // Block power, per level, deflection force and timed-block bonus, in that order, all
            // from the data.
            Assert.Equal(new[] { 12f, 5f, 25f, 2f }, new[] { shield.m_blockPower, shield.m_blockPowerPerLevel, shield.m_deflectionForce, shield.m_timedBlockBonus });
        }

        [Fact]
        public void Food_WritesOnlyTheGivenKeys()
        {
            var w = new World();
            var meat = w.Item("CookedMeat");
            // The data entry has no eitr key, so this 7 is kept while the other four fields are
            // written.
            meat.m_foodEitr = 7;
            w.Wake();
            Assert.Equal(new[] { 30f, 10f, 7f, 2f, 1200f }, new[] { meat.m_food, meat.m_foodStamina, meat.m_foodEitr, meat.m_foodRegen, meat.m_foodBurnTime });
        }

        [Fact]
        public void MultiplayerScaling_RemovedThenRestored()
        {
            var w = new World();
            w.Wake();
            // RemoveMultiplayerScaling defaults to true, so the first pass zeroes both per-player
            // scales.
            Assert.Equal(0, w.Game.m_healthScalePerPlayer);
            Assert.Equal(0, w.Game.m_damageScalePerPlayer);

            World.Cfg.RemoveMultiplayerScaling.Value = false;
            // Turning it off and applying again puts nonzero scales back, so the removal is undone
            // by the next pass.
            World.Apply();
            Assert.Equal(0.5f, w.Game.m_healthScalePerPlayer);
            Assert.Equal(0.1f, w.Game.m_damageScalePerPlayer);
        }

        [Fact]
        public void Player_BaseHPOnPrefabLocalAndWaking_WakingOnlyWhenOn()
        {
            var w = new World();
            World.Cfg.PlayerBaseHP.Value = 55;
            var prefab = w.Prefab("Player").AddComponent<Player>();
            // The prefab object is active, so AddComponent wakes the Player at once, and its Awake
            // hook writes the configured 55 before any data pass runs.
            Assert.Equal(55, prefab.m_baseHP);
            // Reset to 25 so that the pass during Wake has to write both the prefab and the local
            // player again.
            prefab.m_baseHP = 25;
            Player.m_localPlayer = new GameObject("Player(Clone)").AddComponent<Player>();
            Player.m_localPlayer.m_baseHP = 25;
            Assert.Contains("[FroggyMod] player: 1 applied; base HP 55", w.Wake());
            Assert.Equal(55, prefab.m_baseHP);
            Assert.Equal(55, Player.m_localPlayer.m_baseHP);

            World.Cfg.PlayerHealth.Value = false;
            // With PlayerHealth off the waking hook is skipped and m_baseHP keeps 0.
            Assert.Equal(0, new GameObject("Player(Clone)").AddComponent<Player>().m_baseHP);
        }

        [Fact]
        public void Portals_ReplaceItemSwitched_NewItemGetsAmount()
        {
            var w = new World();
            var wood = Portal(w, "portal_wood", "FineWood", 20, "SurtlingCore", 2);
            // Stone starts with Resin, the new item, so this slot shows that it also gets the new
            // amount: 3 becomes 10.
            var stone = Portal(w, "portal_stone", "Resin", 3, "SurtlingCore", 2);
            World.Cfg.PortalStone.Value = true;
            // Wood: SurtlingCore 2 becomes 10 Resin under the default items and amount; stone is
            // changed only because PortalStone was switched on.
            Assert.Contains("portal_wood = 20 FineWood + 10 Resin; portal_stone = 10 Resin + 10 Resin", w.Wake());
            // The swapped requirement is marked recoverable, while stone's first slot, only
            // re-amounted, keeps false.
            Assert.True(wood.m_resources[1].m_recover);
            Assert.False(stone.m_resources[0].m_recover);
        }

        [Fact]
        public void Portals_UnknownNewItem_LeavesBothUnchanged()
        {
            var w = new World();
            var wood = Portal(w, "portal_wood", "FineWood", 20, "SurtlingCore", 2);
            World.Cfg.PortalNewItem.Value = "Nope";
            // The new item must exist; when it does not, neither recipe is touched.
            Assert.Contains("[FroggyMod] recipes: item 'Nope' not found, portal recipe unchanged", w.Wake());
            Assert.Equal("SurtlingCore", wood.m_resources[1].m_resItem.name);
            Assert.Equal(2, wood.m_resources[1].m_amount);
        }

        private static Piece Portal(World w, string name, string item1, int amount1, string item2, int amount2)
        {
            // Adds each item only when absent, and always Resin, so the default new item can be
            // found.
            foreach (var item in new[] { item1, item2, "Resin" })
                if (w.Db.GetItemPrefab(item) == null) w.Item(item);
            var piece = w.Prefab(name).AddComponent<Piece>();
            piece.m_resources = new[]
            {
                new Piece.Requirement { m_resItem = w.Db.GetItemPrefab(item1).GetComponent<ItemDrop>(), m_amount = amount1 },
                new Piece.Requirement { m_resItem = w.Db.GetItemPrefab(item2).GetComponent<ItemDrop>(), m_amount = amount2 },
            };
            return piece;
        }

        [Fact]
        public void HitLog_LogsHitsOnLocalPlayer_OnlyWithVerboseLog()
        {
            var w = new World();
            w.Wake();
            var troll = new GameObject("Troll(Clone)").AddComponent<Character>();
            troll.m_level = 2;
            var player = Player.m_localPlayer = new GameObject("Player(Clone)").AddComponent<Player>();
            player.m_bodyArmor = 10;
            // 20 blunt + 10 slash is raw 30; 10 armor leaves 20, and the waking hook set max HP to
            // 40, so HP 20/40.
            Func<string> hit = () => World.Capture(() => player.RPC_Damage(0, new HitData { m_damage = new HitData.DamageTypes { m_blunt = 20, m_slash = 10 }, m_attacker = troll }));

            World.Cfg.VerboseLog.Value = true;
            string log = hit();
            // lvl2 is the troll's m_level; the name is the prefab name without (Clone).
            Assert.Contains("[FroggyMod] hit on player from Troll lvl2: raw 30 [blunt 20, slash 10], player armor 10", log);
            Assert.Contains("[FroggyMod]   -> after armor/resists: 20 (from Troll lvl2, raw 30), player HP 20/40", log);

            World.Cfg.VerboseLog.Value = false;
            // With VerboseLog off neither line, nor any other tagged line, is logged for the same
            // hit.
            Assert.DoesNotContain("[FroggyMod]", hit());
        }

        [Fact]
        public void SetBonus_AppendsExtraTooltipLine()
        {
            var se = ScriptableObject.CreateInstance<SE_FroggySet>();
            se.m_tooltip = "base";
            se.m_extraTooltip = "extra";
            // The stub's CreateInstance is a plain new, and SE_FroggySet puts its extra line after
            // a newline.
            Assert.Equal("base\nextra", se.GetTooltipString());
        }
    }
}
