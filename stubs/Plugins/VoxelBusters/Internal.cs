// Stands in for VoxelBusters RuntimeSerialization's internals: the registry of extensions (RSExtensionManager), the type and member lookups of the serializer (SerializationTypeUtil) and the set-up of the extensions for Unity's types (UnityObjectSerializationUtil).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;

namespace VoxelBusters.RuntimeSerialization.Internal
{
    public static class RSExtensionManager
    {
        static readonly Dictionary<Type, IRuntimeSerializableExtension> extensions = new Dictionary<Type, IRuntimeSerializableExtension>();

        public static IRuntimeSerializableExtension GetExtension(Type type)
        {
            IRuntimeSerializableExtension extension;
            return extensions.TryGetValue(type, out extension) ? extension : null;
        }

        // Registers the extension for the type and the types derived from it; none (null) leaves the type without one.
        public static void AddNewExtension(Type type, IRuntimeSerializableExtension extension)
        {
            if (extension == null)
                extensions.Remove(type);
            else
                extensions[type] = extension;
        }

        public static void RemoveExtension(Type type)
        {
            extensions.Remove(type);
        }

        // The extension of the type or of its nearest base type.
        internal static IRuntimeSerializableExtension FindExtension(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                IRuntimeSerializableExtension extension = GetExtension(t);
                if (extension != null)
                    return extension;
            }
            return null;
        }
    }

    public static class SerializationTypeUtil
    {
        static readonly Dictionary<Type, List<FieldInfo>> serializedFields = new Dictionary<Type, List<FieldInfo>>();

        // Forgets the fields found so far.
        public static void Initialise()
        {
            serializedFields.Clear();
        }

        internal static string Member(string path, string name)
        {
            return string.IsNullOrEmpty(path) ? name : path + "." + name;
        }

        internal static Type FindType(string assemblyQualifiedName)
        {
            Type type = Type.GetType(assemblyQualifiedName, name => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name) ?? Assembly.Load(name), null, false);
            if (type == null)
                throw new SerializationException("Type not found: " + assemblyQualifiedName);
            return type;
        }

        // A RuntimeSerializable type gives the fields it marks, its base classes' included; a struct gives all its fields.
        internal static List<FieldInfo> GetSerializedFields(Type type)
        {
            List<FieldInfo> fields;
            if (serializedFields.TryGetValue(type, out fields))
                return fields;

            RuntimeSerializableAttribute attribute = (RuntimeSerializableAttribute)Attribute.GetCustomAttribute(type, typeof(RuntimeSerializableAttribute), true);
            if (attribute == null && !type.IsValueType)
                throw new SerializationException(type + " is not RuntimeSerializable");

            fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsDefined(typeof(NonRuntimeSerializedFieldAttribute), false) || fields.Exists(f => f.Name == field.Name))
                        continue;
                    bool marked = attribute == null
                        || field.IsDefined(typeof(RuntimeSerializeFieldAttribute), false)
                        || (field.IsPublic ? attribute.SerializeAllPublicVariables : attribute.SerializeAllNonPublicVariables);
                    if (marked)
                        fields.Add(field);
                }
            }
            serializedFields[type] = fields;
            return fields;
        }
    }

    public static class UnityObjectSerializationUtil
    {
        // Registers the extensions that write Unity's own types.
        public static void Initialise()
        {
            RSExtensionManager.AddNewExtension(typeof(AnimationCurve), new AnimationCurveRSExtensions());
            RSExtensionManager.AddNewExtension(typeof(Keyframe), new KeyframeRSExtensions());
        }
    }
}
