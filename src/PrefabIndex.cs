/*
 * Finds a prefab by name, first among ZNetScene's prefabs and then among ObjectDB's items. Either
 * one that does not exist yet is passed over, so a lookup before the game has loaded gives null.
 */
using UnityEngine;

namespace FroggyMod
{
    public static class PrefabIndex
    {
        public static GameObject Find(string name)
        {
            var go = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(name) : null;
            if (go == null && ObjectDB.instance != null) go = ObjectDB.instance.GetItemPrefab(name);
            return go;
        }

        public static T FindComponent<T>(string name) where T : Component
        {
            var go = Find(name);
            return go != null ? go.GetComponent<T>() : null;
        }
    }
}
