/*
 * Four passes read the "weapons", "armor", "shields" and "food" domains, each keyed by item prefab
 * name. Each pass resolves the item's SharedData and writes only the fields the entry provides.
 * Weapon damage also passes through a global multiplier. A toggle decides whether per-level damage
 * is taken from the sheet, and another decides the same for the armor movement modifier. Each pass
 * counts the entries it applied, collects the names it could not resolve and ends with one
 * Applier.Summary line.
 */
using System.Collections.Generic;

namespace FroggyMod.Patches
{
    // Weapons, armor, shields and food. Values go through the items' SharedData fields
    // (per-level values included).
    public static class ItemPatch
    {
        /// <summary>
        /// ObjectDB's item lookup is tried first. PrefabIndex is the fallback when ObjectDB is
        /// absent or lacks the item. A null result, meaning no prefab, no ItemDrop or no item data,
        /// is counted as missing by the callers.
        /// </summary>
        private static ItemDrop.ItemData.SharedData Shared(string prefab)
        {
            var go = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(prefab) : null;
            if (go == null) go = PrefabIndex.Find(prefab);
            var item = go != null ? go.GetComponent<ItemDrop>() : null;
            return (item != null && item.m_itemData != null) ? item.m_itemData.m_shared : null;
        }

        public static void ApplyWeapons()
        {
            var weapons = FroggyPlugin.Cfg.GetDomain("weapons");
            int n = 0;
            var missing = new List<string>();
            bool perLevel = FroggyPlugin.Cfg.WeaponPerLevel.Value;
            // A multiplier of zero or less is treated as 1, so weapon damage is never zeroed or
            // negated.
            float mult = FroggyPlugin.Cfg.WeaponDamageMultiplier.Value; if (mult <= 0f) mult = 1f;

            foreach (var kv in weapons)
            {
                var o = kv.Value.AsObj();
                if (o == null) continue;
                var shared = Shared(kv.Key);
                if (shared == null) { missing.Add(kv.Key); continue; }
                string before = Applier.Describe(shared.m_damages);
                // Sheet values are applied first and then scaled: a slash of 60 from ApplyDamages
                // with a multiplier of 1.5 ends at 90.
                shared.m_damages = ScaleCombat(Applier.ApplyDamages(shared.m_damages, o.Obj("damages")), mult);
                // Per-level damage is left as it was when the toggle is off or the entry has no
                // damagePerLevel. The log line below then shows the existing per-level values.
                if (perLevel && o.Obj("damagePerLevel") != null)
                    shared.m_damagesPerLevel = ScaleCombat(Applier.ApplyDamages(shared.m_damagesPerLevel, o.Obj("damagePerLevel")), mult);
                Applier.Verbose(kv.Key + ": [" + before + "] -> [" + Applier.Describe(shared.m_damages) + "] per level [" + Applier.Describe(shared.m_damagesPerLevel) + "]");
                n++;
            }

            // The extra text reads, for example, "per-level vanilla, x1.5 skill compensation".
            Applier.Summary("weapons", n, missing, (perLevel ? "per-level from sheet" : "per-level vanilla") + string.Format(", x{0:0.##} skill compensation", mult));
        }

        /// <summary>
        /// Only the eight listed damage types are multiplied, and every other field of the value is
        /// returned unchanged. A multiplier of exactly 1 returns the input untouched.
        /// </summary>
        private static HitData.DamageTypes ScaleCombat(HitData.DamageTypes d, float mult)
        {
            if (mult == 1f) return d;
            d.m_blunt *= mult; d.m_slash *= mult; d.m_pierce *= mult; d.m_fire *= mult;
            d.m_frost *= mult; d.m_lightning *= mult; d.m_poison *= mult; d.m_spirit *= mult;
            return d;
        }

        public static void ApplyArmor()
        {
            var armor = FroggyPlugin.Cfg.GetDomain("armor");
            int n = 0;
            var missing = new List<string>();
            bool movement = FroggyPlugin.Cfg.ArmorMovement.Value;

            foreach (var kv in armor)
            {
                var o = kv.Value.AsObj();
                if (o == null) continue;
                var shared = Shared(kv.Key);
                if (shared == null) { missing.Add(kv.Key); continue; }
                // The log line is built before the assignments, so it captures the item's old
                // armor value.
                string log = string.Format("{0}: armor {1:0.#} -> {2:0.#}", kv.Key, shared.m_armor, o.Num("armor"));
                if (o.Has("armor")) shared.m_armor = o.Num("armor");
                if (o.Has("armorPerLevel")) shared.m_armorPerLevel = o.Num("armorPerLevel");
                // The movement modifier is written only when the ArmorMovement toggle is on. With
                // it off, the item keeps its current modifier.
                if (movement && o.Has("movementModifier"))
                {
                    log += string.Format(", move {0:0.###} -> {1:0.###}", shared.m_movementModifier, o.Num("movementModifier"));
                    shared.m_movementModifier = o.Num("movementModifier");
                }
                Applier.Verbose(log);
                n++;
            }

            Applier.Summary("armor", n, missing, movement ? "movement from sheet" : "movement vanilla");
        }

        public static void ApplyShields()
        {
            var shields = FroggyPlugin.Cfg.GetDomain("shields");
            int n = 0;
            var missing = new List<string>();

            foreach (var kv in shields)
            {
                var o = kv.Value.AsObj();
                if (o == null) continue;
                var shared = Shared(kv.Key);
                if (shared == null) { missing.Add(kv.Key); continue; }
                string log = string.Format("{0}: block {1:0.#} -> {2:0.#}", kv.Key, shared.m_blockPower, o.Num("blockPower"));
                // Each field is written only if its key is present, and an absent key keeps the
                // item's current value.
                if (o.Has("blockPower")) shared.m_blockPower = o.Num("blockPower");
                if (o.Has("blockPowerPerLevel")) shared.m_blockPowerPerLevel = o.Num("blockPowerPerLevel");
                if (o.Has("deflectionForce")) shared.m_deflectionForce = o.Num("deflectionForce");
                if (o.Has("timedBlockBonus")) shared.m_timedBlockBonus = o.Num("timedBlockBonus");
                Applier.Verbose(log + string.Format(", force {0:0.#}, parry {1:0.##}", shared.m_deflectionForce, shared.m_timedBlockBonus));
                n++;
            }

            Applier.Summary("shields", n, missing, null);
        }

        public static void ApplyFood()
        {
            var food = FroggyPlugin.Cfg.GetDomain("food");
            int n = 0;
            var missing = new List<string>();

            foreach (var kv in food)
            {
                var o = kv.Value.AsObj();
                if (o == null) continue;
                var shared = Shared(kv.Key);
                if (shared == null) { missing.Add(kv.Key); continue; }
                // The before string covers health, stamina, eitr and regen. Burn time is written
                // below but is not logged.
                string before = string.Format("{0:0.#}/{1:0.#}/{2:0.#}/{3:0.#}", shared.m_food, shared.m_foodStamina, shared.m_foodEitr, shared.m_foodRegen);
                if (o.Has("food")) shared.m_food = o.Num("food");
                if (o.Has("foodStamina")) shared.m_foodStamina = o.Num("foodStamina");
                if (o.Has("foodEitr")) shared.m_foodEitr = o.Num("foodEitr");
                if (o.Has("foodRegen")) shared.m_foodRegen = o.Num("foodRegen");
                if (o.Has("foodBurnTime")) shared.m_foodBurnTime = o.Num("foodBurnTime");
                Applier.Verbose(string.Format("{0}: hp/st/eitr/regen {1} -> {2:0.#}/{3:0.#}/{4:0.#}/{5:0.#}", kv.Key, before, shared.m_food, shared.m_foodStamina, shared.m_foodEitr, shared.m_foodRegen));
                n++;
            }

            Applier.Summary("food", n, missing, null);
        }
    }
}
