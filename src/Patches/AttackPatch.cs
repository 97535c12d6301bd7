/*
 * For each "attacks" entry, keyed by item prefab name, this finds the ItemDrop and rewrites its
 * shared damages through Applier.ApplyDamages. It also sets the attack force when one is given. If
 * the entry has an "aoe" object, the named Aoe component is located and its damage is rewritten
 * the same way. Weapon and aoe hits are counted separately. Unresolved item names and aoe names
 * are gathered into the Applier.Summary line.
 */
using System.Collections.Generic;

namespace FroggyMod.Patches
{
    // Weapon attacks and weapon aoe.
    public static class AttackPatch
    {
        public static void Apply()
        {
            var attacks = FroggyPlugin.Cfg.GetDomain("attacks");
            int damages = 0, aoes = 0;
            var missing = new List<string>();
            var missingAoe = new List<string>();

            foreach (var kv in attacks)
            {
                var o = kv.Value.AsObj();
                // An entry that is not an object is skipped without being counted as missing.
                if (o == null) continue;
                var item = PrefabIndex.FindComponent<ItemDrop>(kv.Key);
                if (item == null || item.m_itemData == null || item.m_itemData.m_shared == null)
                {
                    missing.Add(kv.Key);
                    continue;
                }
                var shared = item.m_itemData.m_shared;
                string before = Applier.Describe(shared.m_damages);
                // ApplyDamages returns the new damage value, and that result is written back to
                // the field.
                shared.m_damages = Applier.ApplyDamages(shared.m_damages, o.Obj("damages"));
                if (o.Has("attackForce")) shared.m_attackForce = o.Num("attackForce");
                Applier.Verbose(kv.Key + " (" + o.Str("owner") + "): [" + before + "] -> [" + Applier.Describe(shared.m_damages) + "]");
                damages++;

                var aoe = o.Obj("aoe");
                if (aoe != null)
                {
                    string name = aoe.Str("prefab");
                    // The aoe is looked up in three places, in this order: the prefab index, then
                    // the weapon's attack projectile if it bears that name, then the projectile's
                    // spawn-on-hit prefab.
                    var comp = PrefabIndex.FindComponent<Aoe>(name);
                    if (comp == null)
                    {
                        // the aoe often lives on the weapon's own projectile prefab
                        var proj = shared.m_attack != null ? shared.m_attack.m_attackProjectile : null;
                        if (proj != null && proj.name == name) comp = proj.GetComponent<Aoe>();
                        if (comp == null && proj != null)
                        {
                            var pr = proj.GetComponent<Projectile>();
                            if (pr != null && pr.m_spawnOnHit != null && pr.m_spawnOnHit.name == name)
                                comp = pr.m_spawnOnHit.GetComponent<Aoe>();
                        }
                    }
                    // This continue skips only the aoe part of the entry. The weapon's damage has
                    // already been written and counted in damages.
                    if (comp == null) { missingAoe.Add(name); continue; }
                    string aoeBefore = Applier.Describe(comp.m_damage);
                    comp.m_damage = Applier.ApplyDamages(comp.m_damage, aoe.Obj("damages"));
                    Applier.Verbose("  aoe " + name + ": [" + aoeBefore + "] -> [" + Applier.Describe(comp.m_damage) + "]");
                    aoes++;
                }
            }

            // The result reads, for example, "3 aoe applied, 1 aoe missing (name)".
            string extra = string.Format("{0} aoe applied", aoes);
            if (missingAoe.Count > 0) extra += string.Format(", {0} aoe missing ({1})", missingAoe.Count, string.Join(", ", missingAoe));
            Applier.Summary("attacks", damages, missing, extra);
        }
    }
}
