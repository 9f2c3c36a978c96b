// Stands in for VoxelBusters RuntimeSerialization's RuntimeSerializationInfo and IRuntimeSerializableExtension: the named values that an extension writes for an object of a type it handles, and reads back.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VoxelBusters.RuntimeSerialization
{
    public class RuntimeSerializationInfo
    {
        internal readonly List<KeyValuePair<string, object>> Values = new List<KeyValuePair<string, object>>();

        // Where the object stands in the serialized graph, e.g. "Properties[0].Value".
        public string Path { get; private set; }

        internal RuntimeSerializationInfo(string path)
        {
            Path = path;
        }

        public void AddValue(string name, object value, bool replaceExisting)
        {
            int index = Values.FindIndex(v => v.Key == name);
            if (index >= 0 && !replaceExisting)
                throw new SerializationException("Value " + name + " is already added at " + Path);
            if (index >= 0)
                Values[index] = new KeyValuePair<string, object>(name, value);
            else
                Values.Add(new KeyValuePair<string, object>(name, value));
        }

        public T GetValue<T>(string name, bool required)
        {
            int index = Values.FindIndex(v => v.Key == name);
            if (index < 0)
            {
                if (required)
                    throw new SerializationException("Value " + name + " is missing at " + Path);
                return default(T);
            }
            return (T)Values[index].Value;
        }
    }

    // Writes and reads the objects of a type (and of the types derived from it) that the serializer cannot write by their fields.
    public abstract class IRuntimeSerializableExtension
    {
        public abstract object CreateInstance(RuntimeSerializationInfo _info);

        public abstract void WriteSerializationData(object _object, RuntimeSerializationInfo _info);

        public abstract object ReadSerializationData(object _object, RuntimeSerializationInfo _info);
    }
}
