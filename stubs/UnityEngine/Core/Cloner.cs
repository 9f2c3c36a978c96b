// Stands in for Unity's Instantiate copy: the GameObject with its children and components, their serialized fields copied, references inside the copy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform))
                {
                    if (c is Behaviour b) ((Behaviour)pair.Value).enabled = b.enabled;
                    CopyFields(c, pair.Value, c.GetType(), map, 0);
                }
            Transform t = root.transform;
            t.SetParent(parent, worldPositionStays);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            root.activeSelfFlag = source.activeSelfFlag;
            EngineLoop.ActiveChanged(root, false);
            return map[original];
        }

        // The root copy starts inactive so that no Awake runs before its fields are filled.
        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.activeSelfFlag = map.Count == 0 ? false : source.activeSelfFlag;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            // The root copy takes the source's local values as world values when it has no parent
            // or keeps its world position. So a source that has a parent lands elsewhere, where
            // Unity's Instantiate keeps the original's world position.
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
                if (!(c is Transform) && !c.destroyed) map[c] = copy.AddComponentRaw(c.GetType());
            foreach (Transform child in source.transform.children)
            {
                Transform t = CopyTree(child.gameObject, map).transform;
                t.parentTransform = copy.transform;
                copy.transform.children.Add(t);
            }
            return copy;
        }

        // Engine types keep all their state; the game's types only what Unity serializes (public or [SerializeField] fields of serializable types).
        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!engine && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType))) continue;
                    object v = CopyValue(f.GetValue(source), map, depth, engine);
                    if (v != Skip) f.SetValue(target, v);
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth, bool engine)
        {
            if (value == null || value is string) return value;
            Object o = value as Object;
            if ((object)o != null) return map.TryGetValue(o, out Object copied) ? copied : o;
            Type type = value.GetType();
            if (type.IsValueType) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth, engine), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth, engine));
                return copy;
            }
            if (engine) return value;
            // Seven levels of nested plain objects are copied here, and deeper ones keep what
            // their new instance was built with. Unity's own serialization depth limit is ten.
            if (depth >= 7) return Skip;
            object instance;
            try { instance = Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { instance = RuntimeHelpers.GetUninitializedObject(type); }
            CopyFields(value, instance, type, map, depth + 1);
            return instance;
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }
    }
}
