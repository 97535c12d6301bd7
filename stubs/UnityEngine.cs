/*
 * Stand-in for the Unity engine: only the members that the plugin, the example and the tests call,
 * with no engine behind them. A GameObject keeps its components in a list. AddComponent wakes the
 * new component by calling its Awake, as the engine does, unless the object is inactive; then
 * SetActive(true) wakes it, so a host can fill a component's fields before it wakes.
 */
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private readonly List<Component> _asleep = new List<Component>();

        public GameObject(string name) { this.name = name; }

        public bool activeSelf { get; private set; } = true;

        public T GetComponent<T>()
        {
            foreach (var c in _components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            c.gameObject = this;
            _components.Add(c);
            if (activeSelf) Wake(c); else _asleep.Add(c);
            return c;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!value) return;
            var waking = new List<Component>(_asleep);
            _asleep.Clear();
            foreach (var c in waking) Wake(c);
        }

        private static void Wake(Component c)
        {
            var awake = c.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (awake != null) awake.Invoke(c, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class MonoBehaviour : Component { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }
}
