// Stand-in for the Unity engine (not Unity itself): Object, GameObject and Component, with Unity's
// "a destroyed object equals null" and Instantiate cloning a hierarchy with its serialized fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set { if (this is Component c) c.gameObject.name = value; else objectName = value; }
        }

        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Takes effect at once in this stub and sends no OnDestroy; Unity delays destruction until
        /// after the current frame's updates and sends OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyHierarchy();
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            go.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            Component component = original as Component;
            GameObject source = component != null ? component.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = source.CloneInto(map);
            clone.name = source.name + "(Clone)";
            foreach (Object copy in map.Values)
            {
                if (copy is Component c && !(c is Transform)) RemapReferences(c, map);
            }
            Engine.roots.Add(clone);
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            Engine.AwakeHierarchy(clone);
            return (T)map[original];
        }

        // Copies serialized fields (public or [SerializeField], as Unity does) of one component onto another.
        internal static void CopySerializedFields(Component from, Component to)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
            {
                field.SetValue(to, field.GetValue(from));
            }
        }

        private static void RemapReferences(Component component, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                object value = field.GetValue(component);
                if (value is Object target && map.TryGetValue(target, out Object copy)) field.SetValue(component, copy);
                if (value is PersistentCall[] calls) field.SetValue(component, Array.ConvertAll(calls, call => call.CopyFor(map)));
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != typeof(Component) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly) continue;
                    // Unlike Unity, fields marked NonSerialized and types Unity cannot serialize,
                    // such as dictionaries, are copied too, and reference values like lists end up
                    // shared with the original.
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField))) yield return field;
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool keepOnLoad;
        private bool active = true;

        public GameObject(string name) : this(name, new Transform())
        {
            Engine.roots.Add(this);
        }

        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            this.transform = transform;
            transform.gameObject = this;
            components.Add(transform);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed) return false;
                Transform parent = transform.parent;
                return parent != null ? parent.gameObject.activeInHierarchy : !isAsset;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy) Engine.AwakeHierarchy(this);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject root in Engine.roots.ToArray())
            {
                GameObject found = root.FindActive(name);
                if (found != null) return found;
            }
            return null;
        }

        private GameObject FindActive(string name)
        {
            if (!activeInHierarchy) return null;
            if (this.name == name) return this;
            foreach (Transform child in transform.children)
            {
                GameObject found = child.gameObject.FindActive(name);
                if (found != null) return found;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found) return found;
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component)) return component;
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                if (!child.gameObject.activeSelf) continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)AddComponentRaw(typeof(T));
            if (activeInHierarchy && component is MonoBehaviour behaviour) Engine.Awake(behaviour);
            return component;
        }

        internal Component AddComponentRaw(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal GameObject CloneInto(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name, (Transform)Activator.CreateInstance(transform.GetType(), true));
            copy.active = active;
            map[this] = copy;
            foreach (Component component in components)
            {
                Component target = component is Transform ? copy.transform : copy.AddComponentRaw(component.GetType());
                CopySerializedFields(component, target);
                map[component] = target;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CloneInto(map).transform.AttachTo(copy.transform);
            }
            return copy;
        }

        internal void DestroyHierarchy()
        {
            transform.AttachTo(null);
            Engine.roots.Remove(this);
            MarkDestroyed();
        }

        private void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component component in components) component.destroyed = true;
            foreach (Transform child in transform.children) child.gameObject.MarkDestroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public class ScriptableObject : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }
}
