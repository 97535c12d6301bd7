/*
 * Does the mod loader's part on this machine, through the stand-ins in stubs/: loads FroggyPlugin
 * as BepInEx would, builds a small world as the game's prefabs would hold it, wakes it, spawns a
 * creature, hits the local player and raises two server syncs. The plugin's own log lines are the
 * output; each step prints one line of its own.
 */
using FroggyMod;
using Jotunn.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class Program
{
    private static void Main()
    {
        Console.WriteLine("== 1. load FroggyPlugin as BepInEx would");
        // The object is active, so AddComponent runs any Awake the plugin declares at once; the
        // BaseUnityPlugin constructor has already built its Logger, Config and Info.
        var plugin = new GameObject("BepInEx_Manager").AddComponent<FroggyPlugin>();
        // Set only after loading, so the load itself logs with VerboseLog at its default of false,
        // while the hit in step 4 still prints its detail lines.
        FroggyPlugin.Cfg.VerboseLog.Value = true;

        Console.WriteLine("== 2. build a world; Greydwarf, named in the data file, is left out");
        // Asleep so that ObjectDB's Awake, which sets ObjectDB.instance, runs only once m_items
        // below is filled.
        var dbObject = Sleeping("ObjectDB");
        var db = dbObject.AddComponent<ObjectDB>();
        var explosion = new GameObject("staff_fireball_explosion");
        explosion.AddComponent<Aoe>().m_damage.m_fire = 40;
        var projectile = new GameObject("staff_fireball_projectile");
        // Staff, projectile and explosion are chained, so the aoe is reached through the
        // projectile's m_spawnOnHit.
        projectile.AddComponent<Projectile>().m_spawnOnHit = explosion;
        var staff = Item(db, "StaffFireball");
        staff.m_damages.m_fire = 30;
        staff.m_attack.m_attackProjectile = projectile;
        Item(db, "SwordIron").m_damages.m_slash = 55;
        Item(db, "HelmetBronze").m_armor = 4;
        Item(db, "ShieldWood").m_blockPower = 10;
        Item(db, "CookedMeat").m_food = 20;
        Item(db, "SurtlingCore");
        Item(db, "Resin");
        Item(db, "FineWood");

        var sceneObject = Sleeping("ZNetScene");
        var scene = sceneObject.AddComponent<ZNetScene>();
        // The data file's health replaces this 600 on the prefab, and the spawn hook gives the
        // same value to each Troll(Clone).
        Prefab(scene, "Troll").AddComponent<Character>().m_health = 600;
        Prefab(scene, "Player").AddComponent<Player>().m_baseHP = 25;
        foreach (var portal in new[] { "portal_wood", "portal_stone" })
            Prefab(scene, portal).AddComponent<Piece>().m_resources = new[] { Requirement(db, "FineWood", 20), Requirement(db, "SurtlingCore", 2) };

        var gameObject = Sleeping("Game");
        var game = gameObject.AddComponent<Game>();
        game.m_healthScalePerPlayer = 0.3f;
        game.m_damageScalePerPlayer = 0.04f;

        Console.WriteLine("== 3. wake ObjectDB, ZNetScene and Game");
        // ObjectDB wakes before ZNetScene, so ObjectDB.instance is already set when the ZNetScene
        // wake applies the data again.
        dbObject.SetActive(true);
        sceneObject.SetActive(true);
        gameObject.SetActive(true);

        // A fresh Character has health 0 here; what step 4 prints comes from the plugin's spawn
        // hook, which finds the data by the name without (Clone).
        var troll = new GameObject("Troll(Clone)").AddComponent<Character>();
        troll.m_level = 2;
        var player = new GameObject("Player(Clone)").AddComponent<Player>();
        Player.m_localPlayer = player;
        player.m_bodyArmor = 10;
        Console.WriteLine("== 4. spawned Troll(Clone) has health " + troll.m_health + "; it hits the local player");
        // Raw 20 blunt + 10 slash = 30; the stub's armor step scales each type by (30 - 10) / 30,
        // so 13.3 blunt and 6.7 slash reach the player, 20 in all.
        player.RPC_Damage(0, new HitData { m_damage = new HitData.DamageTypes { m_blunt = 20, m_slash = 10 }, m_attacker = troll });

        Console.WriteLine("== 5. the server syncs its config, then changes it; then ObjectDB.CopyOtherDB");
        // The first sync writes these four admin-only entries, 1.5 arriving as a double and
        // converted to float, and counts as initial; the next call is a later change.
        SynchronizationManager.Synchronize(plugin.Config, new Dictionary<string, object>
        {
            { "RemoveMultiplayerScaling", false }, { "WeaponDamageMultiplier", 1.5 }, { "PortalStone", true }, { "PortalNewAmount", 5 },
        }, true);
        SynchronizationManager.Synchronize(plugin.Config, new Dictionary<string, object> { { "RemoveMultiplayerScaling", true } }, false);
        // CopyOtherDB is one more hook that applies the data again.
        db.CopyOtherDB(db);
    }

    // An inactive object, so that its components wake only once they are filled.
    private static GameObject Sleeping(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    private static GameObject Prefab(ZNetScene scene, string name)
    {
        var go = new GameObject(name);
        scene.m_prefabs.Add(go);
        return go;
    }

    private static ItemDrop.ItemData.SharedData Item(ObjectDB db, string name)
    {
        var go = new GameObject(name);
        db.m_items.Add(go);
        return go.AddComponent<ItemDrop>().m_itemData.m_shared;
    }

    private static Piece.Requirement Requirement(ObjectDB db, string item, int amount)
    {
        // GetItemPrefab gives null for an item not yet in db, and GetComponent on that then
        // throws.
        return new Piece.Requirement { m_resItem = db.GetItemPrefab(item).GetComponent<ItemDrop>(), m_amount = amount, m_recover = false };
    }
}
