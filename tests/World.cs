/*
 * Loads FroggyPlugin once per test run, as example/ does, since Harmony's patches are process-wide.
 * Each World then gives the plugin a fresh config (reading the shipped data file, or a test's own)
 * and a small sleeping world with the test's own values; Wake wakes ObjectDB, ZNetScene and Game.
 * Capture returns what the plugin logged while an action ran.
 */
using BepInEx.Configuration;
using FroggyMod;
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FroggyMod.Tests
{
    internal sealed class World
    {
        public static readonly FroggyPlugin Plugin;
        public static readonly FroggyConfig LoadedCfg;
        public static readonly string LoadLog;

        static World()
        {
            FroggyPlugin plugin = null;
            LoadLog = Capture(() => plugin = new GameObject("BepInEx_Manager").AddComponent<FroggyPlugin>());
            Plugin = plugin;
            LoadedCfg = FroggyPlugin.Cfg;
        }

        public readonly ConfigFile Config = new ConfigFile();
        public readonly ObjectDB Db;
        public readonly ZNetScene Scene;
        public readonly Game Game;

        public World(string dataJson = null)
        {
            FroggyPlugin.Cfg = new FroggyConfig(Config, dataJson != null ? Location(dataJson) : Plugin.Info.Location);
            FroggyPlugin.Cfg.LoadShippedData();
            ObjectDB.instance = null; ZNetScene.instance = null; Game.instance = null; Player.m_localPlayer = null;

            Db = Sleeping("ObjectDB").AddComponent<ObjectDB>();
            Scene = Sleeping("ZNetScene").AddComponent<ZNetScene>();
            Game = Sleeping("Game").AddComponent<Game>();
            Game.m_healthScalePerPlayer = 0.5f;
            Game.m_damageScalePerPlayer = 0.1f;
        }

        public static FroggyConfig Cfg { get { return FroggyPlugin.Cfg; } }

        // A plugin location in a new folder that holds this data file, or none when it is null.
        public static string Location(string dataJson)
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            if (dataJson != null) File.WriteAllText(Path.Combine(dir, FroggyConfig.DataFileName), dataJson);
            return Path.Combine(dir, "FroggyMod2026.dll");
        }

        private static GameObject Sleeping(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        public string Wake()
        {
            return Capture(() => { Db.gameObject.SetActive(true); Scene.gameObject.SetActive(true); Game.gameObject.SetActive(true); });
        }

        public static string Apply()
        {
            return Capture(() => Applier.ApplyAll("test", false));
        }

        public ItemDrop.ItemData.SharedData Item(string name)
        {
            var go = new GameObject(name);
            Db.m_items.Add(go);
            return go.AddComponent<ItemDrop>().m_itemData.m_shared;
        }

        public GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            Scene.m_prefabs.Add(go);
            return go;
        }

        public static string Capture(Action action)
        {
            var old = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(old); }
            return log.ToString();
        }
    }
}
