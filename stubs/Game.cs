/*
 * Stand-in for the game's own types: only the members that the plugin reads, writes or patches,
 * and no game behind them. The methods that the plugin patches by name keep those names, once
 * each, and are never inlined, so the patches take hold. Each does the plain thing: an Awake sets
 * its static instance, and RPC_Damage takes a hit off the health, for a player after a plain armor
 * reduction, and then calls the player's OnDamaged.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new List<GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake() { instance = this; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CopyOtherDB(ObjectDB other) { m_items = new List<GameObject>(other.m_items); }

    public GameObject GetItemPrefab(string name) { return m_items.Find(go => go.name == name); }
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake() { instance = this; }

    public GameObject GetPrefab(string name) { return m_prefabs.Find(go => go.name == name); }
}

public class Game : MonoBehaviour
{
    public static Game instance;
    public float m_healthScalePerPlayer;
    public float m_damageScalePerPlayer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake() { instance = this; }
}

public class Character : MonoBehaviour
{
    public float m_health;
    public int m_level = 1;
    private float _damageTaken;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void Awake() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Damage(long sender, HitData hit)
    {
        var player = this as Player;
        float total = hit.GetTotalDamage();
        // Plain armor reduction: the armor comes off the total, and each type shrinks in proportion.
        if (player != null && total > 0f) hit.m_damage.Scale(System.Math.Max(0f, total - player.GetBodyArmor()) / total);
        _damageTaken += hit.GetTotalDamage();
        if (player != null) player.OnDamaged(hit);
    }

    public int GetLevel() { return m_level; }
    public float GetHealth() { return GetMaxHealth() - _damageTaken; }
    public virtual float GetMaxHealth() { return m_health; }
}

public class Player : Character
{
    public static Player m_localPlayer;
    public float m_baseHP;
    // What the worn items' armor would add up to.
    public float m_bodyArmor;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Awake() { base.Awake(); }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void OnDamaged(HitData hit) { }

    public float GetBodyArmor() { return m_bodyArmor; }
    public override float GetMaxHealth() { return m_baseHP; }
}

public class HitData
{
    public DamageTypes m_damage;
    // The game keeps the attacker's id and looks it up; here the attacker itself is held.
    public Character m_attacker;

    public Character GetAttacker() { return m_attacker; }
    public float GetTotalDamage() { return m_damage.Total(); }

    public struct DamageTypes
    {
        public float m_blunt, m_slash, m_pierce, m_chop, m_pickaxe, m_fire, m_frost, m_lightning, m_poison, m_spirit;

        internal float Total() { return m_blunt + m_slash + m_pierce + m_chop + m_pickaxe + m_fire + m_frost + m_lightning + m_poison + m_spirit; }

        internal void Scale(float f)
        {
            m_blunt *= f; m_slash *= f; m_pierce *= f; m_chop *= f; m_pickaxe *= f;
            m_fire *= f; m_frost *= f; m_lightning *= f; m_poison *= f; m_spirit *= f;
        }
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public class SharedData
        {
            public HitData.DamageTypes m_damages, m_damagesPerLevel;
            public float m_attackForce;
            public Attack m_attack = new Attack();
            public float m_armor, m_armorPerLevel, m_movementModifier;
            public float m_blockPower, m_blockPowerPerLevel, m_deflectionForce, m_timedBlockBonus;
            public float m_food, m_foodStamina, m_foodEitr, m_foodRegen, m_foodBurnTime;
        }
    }
}

public class Attack
{
    public GameObject m_attackProjectile;
}

public class Aoe : MonoBehaviour
{
    public HitData.DamageTypes m_damage;
}

public class Projectile : MonoBehaviour
{
    public GameObject m_spawnOnHit;
}

public class Piece : MonoBehaviour
{
    public Requirement[] m_resources = new Requirement[0];

    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount;
        public bool m_recover;
    }
}

public class StatusEffect : ScriptableObject
{
    public string m_tooltip = "";

    public virtual string GetTooltipString() { return m_tooltip; }
}

public class SE_Stats : StatusEffect { }

public static class Utils
{
    public static string GetPrefabName(GameObject go)
    {
        const string clone = "(Clone)";
        return go.name.EndsWith(clone) ? go.name.Substring(0, go.name.Length - clone.Length) : go.name;
    }
}
