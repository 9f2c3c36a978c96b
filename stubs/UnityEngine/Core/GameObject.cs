// Stands in for Unity's GameObject: its components, active state, tag, Find and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keptOnLoad, dying;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            AddComponentRaw(typeof(Transform));
            EngineLoop.gameObjects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here. Unity's tag setter throws a UnityException for a tag that
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// This is internal and plain string equality. Unity's CompareTag is public and logs an
        /// error for an undefined tag.
        /// </summary>
        internal bool CompareTag(string tag) { return this.tag == tag; }

        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentTransform)
                    if (!t.gameObject.activeSelfFlag) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed) return;
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            EngineLoop.ActiveChanged(this, before);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// <summary>
        /// DisallowMultipleComponent is never checked, so a second such component is still added.
        /// Unity refuses to add it.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in r.types)
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            Component c = AddComponentRaw(componentType);
            if (activeInHierarchy) EngineLoop.Awaken(c);
            return c;
        }

        internal Component AddComponentRaw(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        internal Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)InChildren(typeof(T), includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return InChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return InChildren(type, includeInactive).ToArray(); }

        IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            // As Unity: the object itself is always searched; an inactive child (and what is under it) only with includeInactive.
            foreach (Component c in GetComponents(type)) yield return c;
            foreach (Transform child in transform.children.ToArray())
                if (includeInactive || child.gameObject.activeSelf)
                    foreach (Component c in child.gameObject.InChildren(type, includeInactive)) yield return c;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.gameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    int slash = path.IndexOf('/');
                    if (go.transform.parentTransform != null || go.name != path.Substring(0, slash)) continue;
                    Transform t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                else if (go.name == name) return go;
            }
            return null;
        }

        /// <summary>
        /// This is internal, so scripts cannot call it. Unity's SendMessageUpwards is public.
        /// </summary>
        internal void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = transform; t != null; t = t.parentTransform)
                received |= t.gameObject.Deliver(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool received = false;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = EngineLoop.FindMethod(mb.GetType(), methodName, value);
                if (m == null || mb.destroyed) continue;
                received = true;
                EngineLoop.Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return received;
        }
    }
}
