// Stands in for VoxelBusters RuntimeSerialization's BinarySerializer and BinaryDeserializer: a small working replacement that writes an object graph (primitives, strings, enums, arrays, lists, dictionaries, objects of RuntimeSerializable types by their fields, structs by their fields, and the types that have an extension) to bytes and reads it back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using VoxelBusters.RuntimeSerialization.Internal;

namespace VoxelBusters.RuntimeSerialization
{
    enum ValueTag : byte { Null, Primitive, String, Enum, Array, List, Dictionary, Extension, Fields, Reference }

    public class BinarySerializer
    {
        internal const byte FormatVersion = 1;

        BinaryWriter writer;
        Dictionary<object, int> written;

        public byte[] Serialize(object _object, Type _type)
        {
            if (_object != null && !_type.IsInstanceOfType(_object))
                throw new ArgumentException(_object.GetType() + " is not a " + _type);

            using (MemoryStream stream = new MemoryStream())
            {
                writer = new BinaryWriter(stream, Encoding.UTF8);
                written = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
                writer.Write(FormatVersion);
                WriteValue(_object, string.Empty);
                writer.Flush();
                writer = null;
                written = null;
                return stream.ToArray();
            }
        }

        void WriteValue(object value, string path)
        {
            if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))
            {
                writer.Write((byte)ValueTag.Null);
                return;
            }

            Type type = value.GetType();
            if (type.IsPrimitive || type == typeof(decimal))
            {
                writer.Write((byte)ValueTag.Primitive);
                WritePrimitive(value);
                return;
            }
            if (type == typeof(string))
            {
                writer.Write((byte)ValueTag.String);
                writer.Write((string)value);
                return;
            }
            if (type.IsEnum)
            {
                writer.Write((byte)ValueTag.Enum);
                WriteType(type);
                writer.Write(Convert.ToInt64(value));
                return;
            }

            int reference;
            if (!type.IsValueType && written.TryGetValue(value, out reference))
            {
                writer.Write((byte)ValueTag.Reference);
                writer.Write(reference);
                return;
            }

            IRuntimeSerializableExtension extension = RSExtensionManager.FindExtension(type);
            if (extension != null)
            {
                RuntimeSerializationInfo info = new RuntimeSerializationInfo(path);
                extension.WriteSerializationData(value, info);
                writer.Write((byte)ValueTag.Extension);
                WriteType(type);
                Remember(value);
                writer.Write(info.Values.Count);
                foreach (KeyValuePair<string, object> pair in info.Values)
                {
                    writer.Write(pair.Key);
                    WriteValue(pair.Value, SerializationTypeUtil.Member(path, pair.Key));
                }
                return;
            }

            if (type.IsArray)
            {
                Array array = (Array)value;
                if (array.Rank != 1)
                    throw new SerializationException("Only one-dimensional arrays are serialized: " + path);
                writer.Write((byte)ValueTag.Array);
                WriteType(type.GetElementType());
                Remember(value);
                writer.Write(array.Length);
                for (int i = 0; i < array.Length; i++)
                    WriteValue(array.GetValue(i), path + "[" + i + "]");
                return;
            }
            if (value is IDictionary)
            {
                IDictionary dictionary = (IDictionary)value;
                writer.Write((byte)ValueTag.Dictionary);
                WriteType(type);
                Remember(value);
                writer.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary)
                {
                    WriteValue(entry.Key, path + "[key]");
                    WriteValue(entry.Value, path + "[" + entry.Key + "]");
                }
                return;
            }
            if (value is IList)
            {
                IList list = (IList)value;
                writer.Write((byte)ValueTag.List);
                WriteType(type);
                Remember(value);
                writer.Write(list.Count);
                for (int i = 0; i < list.Count; i++)
                    WriteValue(list[i], path + "[" + i + "]");
                return;
            }

            List<FieldInfo> fields = SerializationTypeUtil.GetSerializedFields(type);
            writer.Write((byte)ValueTag.Fields);
            WriteType(type);
            Remember(value);
            writer.Write(fields.Count);
            foreach (FieldInfo field in fields)
            {
                writer.Write(field.Name);
                WriteValue(field.GetValue(value), SerializationTypeUtil.Member(path, field.Name));
            }
        }

        void Remember(object value)
        {
            if (!value.GetType().IsValueType)
                written[value] = written.Count;
        }

        void WriteType(Type type)
        {
            writer.Write(type.AssemblyQualifiedName);
        }

        void WritePrimitive(object value)
        {
            TypeCode code = Type.GetTypeCode(value.GetType());
            writer.Write((byte)code);
            switch (code)
            {
                case TypeCode.Boolean: writer.Write((bool)value); break;
                case TypeCode.Char: writer.Write((char)value); break;
                case TypeCode.SByte: writer.Write((sbyte)value); break;
                case TypeCode.Byte: writer.Write((byte)value); break;
                case TypeCode.Int16: writer.Write((short)value); break;
                case TypeCode.UInt16: writer.Write((ushort)value); break;
                case TypeCode.Int32: writer.Write((int)value); break;
                case TypeCode.UInt32: writer.Write((uint)value); break;
                case TypeCode.Int64: writer.Write((long)value); break;
                case TypeCode.UInt64: writer.Write((ulong)value); break;
                case TypeCode.Single: writer.Write((float)value); break;
                case TypeCode.Double: writer.Write((double)value); break;
                case TypeCode.Decimal: writer.Write((decimal)value); break;
                default: throw new SerializationException(value.GetType() + " is not serialized");
            }
        }
    }

    public class BinaryDeserializer
    {
        BinaryReader reader;
        List<object> read;

        // Reads back what BinarySerializer wrote; no data gives the value handed in.
        public T Deserialize<T>(byte[] _data, T _defaultValue)
        {
            if (_data == null || _data.Length == 0)
                return _defaultValue;

            using (MemoryStream stream = new MemoryStream(_data))
            {
                reader = new BinaryReader(stream, Encoding.UTF8);
                read = new List<object>();
                try
                {
                    if (reader.ReadByte() != BinarySerializer.FormatVersion)
                        throw new SerializationException("The data was not written by BinarySerializer");
                    return (T)ReadValue(string.Empty);
                }
                finally
                {
                    reader = null;
                    read = null;
                }
            }
        }

        object ReadValue(string path)
        {
            ValueTag tag = (ValueTag)reader.ReadByte();
            switch (tag)
            {
                case ValueTag.Null:
                    return null;
                case ValueTag.Primitive:
                    return ReadPrimitive();
                case ValueTag.String:
                    return reader.ReadString();
                case ValueTag.Enum:
                    return Enum.ToObject(ReadType(), reader.ReadInt64());
                case ValueTag.Reference:
                    return read[reader.ReadInt32()];
                case ValueTag.Extension:
                    {
                        Type type = ReadType();
                        int slot = Reserve(type);
                        RuntimeSerializationInfo info = new RuntimeSerializationInfo(path);
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            string name = reader.ReadString();
                            info.AddValue(name, ReadValue(SerializationTypeUtil.Member(path, name)), true);
                        }
                        IRuntimeSerializableExtension extension = RSExtensionManager.FindExtension(type);
                        if (extension == null)
                            throw new SerializationException("No extension reads " + type + " at " + path);
                        object value = extension.ReadSerializationData(extension.CreateInstance(info), info);
                        if (slot >= 0)
                            read[slot] = value;
                        return value;
                    }
                case ValueTag.Array:
                    {
                        Type elementType = ReadType();
                        Array array = Array.CreateInstance(elementType, reader.ReadInt32());
                        read.Add(array);
                        for (int i = 0; i < array.Length; i++)
                            array.SetValue(ReadValue(path + "[" + i + "]"), i);
                        return array;
                    }
                case ValueTag.List:
                    {
                        IList list = (IList)CreateObject(ReadType());
                        read.Add(list);
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                            list.Add(ReadValue(path + "[" + i + "]"));
                        return list;
                    }
                case ValueTag.Dictionary:
                    {
                        IDictionary dictionary = (IDictionary)CreateObject(ReadType());
                        read.Add(dictionary);
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            object key = ReadValue(path + "[key]");
                            dictionary.Add(key, ReadValue(path + "[" + key + "]"));
                        }
                        return dictionary;
                    }
                case ValueTag.Fields:
                    {
                        Type type = ReadType();
                        object value = CreateObject(type);
                        if (!type.IsValueType)
                            read.Add(value);
                        List<FieldInfo> fields = SerializationTypeUtil.GetSerializedFields(type);
                        int count = reader.ReadInt32();
                        for (int i = 0; i < count; i++)
                        {
                            string name = reader.ReadString();
                            object fieldValue = ReadValue(SerializationTypeUtil.Member(path, name));
                            FieldInfo field = fields.Find(f => f.Name == name);
                            if (field != null)
                                field.SetValue(value, fieldValue);
                        }
                        return value;
                    }
                default:
                    throw new SerializationException("Unknown data at " + path);
            }
        }

        int Reserve(Type type)
        {
            if (type.IsValueType)
                return -1;
            read.Add(null);
            return read.Count - 1;
        }

        static object CreateObject(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        Type ReadType()
        {
            return SerializationTypeUtil.FindType(reader.ReadString());
        }

        object ReadPrimitive()
        {
            switch ((TypeCode)reader.ReadByte())
            {
                case TypeCode.Boolean: return reader.ReadBoolean();
                case TypeCode.Char: return reader.ReadChar();
                case TypeCode.SByte: return reader.ReadSByte();
                case TypeCode.Byte: return reader.ReadByte();
                case TypeCode.Int16: return reader.ReadInt16();
                case TypeCode.UInt16: return reader.ReadUInt16();
                case TypeCode.Int32: return reader.ReadInt32();
                case TypeCode.UInt32: return reader.ReadUInt32();
                case TypeCode.Int64: return reader.ReadInt64();
                case TypeCode.UInt64: return reader.ReadUInt64();
                case TypeCode.Single: return reader.ReadSingle();
                case TypeCode.Double: return reader.ReadDouble();
                case TypeCode.Decimal: return reader.ReadDecimal();
                default: throw new SerializationException("Unknown primitive");
            }
        }
    }
}
