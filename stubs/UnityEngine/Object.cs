// Stand-in for the Unity engine: objects, components and behaviours in a real hierarchy, with
// Instantiate, deferred Destroy and FindObjectOfType. Not Unity's code; only what the scripts call.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        // Clones the whole hierarchy with its components; fields that point inside the original
        // point into the clone, and events start without the original's listeners.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree((GameObject)(Object)original, map);
            copy.name = original.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>())
                for (System.Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(c);
                        if (value != null && map.TryGetValue(value, out object inside)) f.SetValue(c, inside);
                        else if (value is UnityEventBase) f.SetValue(c, System.Activator.CreateInstance(value.GetType()));
                    }
            copy.transform.SetParent(parent);
            return (T)(Object)copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            copy.SetActive(source.activeSelf);
            var from = (RectTransform)source.transform;
            var to = (RectTransform)copy.transform;
            to.localPosition = from.localPosition;
            to.sizeDelta = from.sizeDelta;
            map[source] = copy;
            map[from] = to;
            foreach (Component c in source.components.Skip(1))
            {
                // MemberwiseClone copies every field, private ones too; Unity's Instantiate copies
                // only serialized fields, so the others start from their initial values there.
                var clone = (Component)c.MemberwiseClone();
                if (clone is MonoBehaviour b) b.started = false;
                copy.Attach(clone);
                map[c] = clone;
            }
            foreach (Transform child in from)
                CopyTree(child.gameObject, map).transform.SetParent(to);
            return copy;
        }

        // Takes effect at the end of the frame; until then the object stays where it is.
        public static void Destroy(Object obj)
        {
            // Only a GameObject is queued; any other object, such as a component, is ignored here,
            // where Unity's Destroy would remove it.
            if (obj is GameObject go) EngineLoop.doomed.Add(go);
        }

        public static T FindObjectOfType<T>() where T : Object =>
            EngineLoop.behaviours.OfType<T>().FirstOrDefault(b => ((MonoBehaviour)(Object)b).isLive);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        internal bool destroyed;

        // Every object here is a UI object, so each one has a RectTransform.
        public GameObject(string name)
        {
            this.name = name;
            Attach(new RectTransform());
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes; Unity's SetActive also sends OnEnable or OnDisable to the
        /// behaviours it wakes or puts to sleep.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b) EngineLoop.behaviours.Add(b);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    }

    public class MonoBehaviour : Component
    {
        bool isEnabled = true;
        internal bool started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                bool wakes = value && !isEnabled;
                isEnabled = value;
                if (wakes) OnEnabled();
            }
        }

        internal virtual void OnEnabled() { }

        internal bool isLive => isEnabled && gameObject.activeInHierarchy;

        public void Invoke(string methodName, float time) =>
            EngineLoop.invokes.Add((this, methodName, EngineLoop.clock + time));
    }

    public class Sprite : Object { }

    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class HideInInspector : System.Attribute { }
}
