/*
 * Rewrites the build requirements of the wood portal, the stone portal or both, as chosen by two
 * toggles. A requirement for the configured replace item is switched to the configured new item,
 * with the new amount and recovery turned on. A requirement that is already for the new item only
 * gets the new amount. The summary lists the resulting requirements of each changed piece, or
 * notes a piece where no replace item was found.
 */
using System.Collections.Generic;

namespace FroggyMod.Patches
{
    // Portal build requirements.
    public static class RecipePatch
    {
        public static void Apply()
        {
            var cfg = FroggyPlugin.Cfg;
            // This needs ObjectDB.instance to be set when called. An unknown new item leaves both
            // portals unchanged.
            var newItem = ObjectDB.instance.GetItemPrefab(cfg.PortalNewItem.Value);
            var drop = newItem != null ? newItem.GetComponent<ItemDrop>() : null;
            if (drop == null)
            {
                FroggyPlugin.Log.LogWarning("[FroggyMod] recipes: item '" + cfg.PortalNewItem.Value + "' not found, portal recipe unchanged");
                return;
            }

            int hits = 0;
            var missing = new List<string>();
            var details = new List<string>();
            var targets = new List<string>();
            if (cfg.PortalWood.Value) targets.Add("portal_wood");
            if (cfg.PortalStone.Value) targets.Add("portal_stone");

            foreach (var name in targets)
            {
                var piece = PrefabIndex.FindComponent<Piece>(name);
                if (piece == null) { missing.Add(name); continue; }
                bool changed = false;
                foreach (var req in piece.m_resources)
                {
                    if (req.m_resItem == null) continue;
                    string item = req.m_resItem.name;
                    // If a piece lists both the replace item and the new item, both requirements
                    // end up as the new item at the new amount.
                    if (item == cfg.PortalReplaceItem.Value) { req.m_resItem = drop; req.m_amount = cfg.PortalNewAmount.Value; req.m_recover = true; changed = true; }
                    else if (item == cfg.PortalNewItem.Value) { req.m_amount = cfg.PortalNewAmount.Value; changed = true; }
                }
                // Each detail reads like "portal_wood = 10 A + 2 B", with amounts in the piece's
                // current requirement order.
                if (changed) { hits++; var reqs = new List<string>(); foreach (var r in piece.m_resources) { if (r.m_resItem == null) continue; reqs.Add(string.Format("{0} {1}", r.m_amount, r.m_resItem.name)); } details.Add(name + " = " + string.Join(" + ", reqs)); }
                else details.Add(name + ": no '" + cfg.PortalReplaceItem.Value + "' requirement found");
            }

            Applier.Summary("recipes", hits, missing, string.Join("; ", details));
        }
    }
}
