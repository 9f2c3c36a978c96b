// Stands in for VoxelBusters RuntimeSerialization's attributes: which classes the serializer writes, and which of their fields.
using System;

namespace VoxelBusters.RuntimeSerialization
{
    // Marks a class whose fields the serializer writes: its public fields (unless told not to), its non-public ones when asked, and any field marked RuntimeSerializeField; the fields of its base classes too.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public class RuntimeSerializableAttribute : Attribute
    {
        internal bool SerializeAllPublicVariables { get; private set; }
        internal bool SerializeAllNonPublicVariables { get; private set; }

        public RuntimeSerializableAttribute() : this(true)
        {
        }

        public RuntimeSerializableAttribute(bool serializeAllPublicVariables)
        {
            SerializeAllPublicVariables = serializeAllPublicVariables;
        }

        // The base type named by a derived class is written with it, as every base class is.
        public RuntimeSerializableAttribute(Type baseType, bool serializeAllPublicVariables, bool serializeAllNonPublicVariables)
        {
            SerializeAllPublicVariables = serializeAllPublicVariables;
            SerializeAllNonPublicVariables = serializeAllNonPublicVariables;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RuntimeSerializeFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class NonRuntimeSerializedFieldAttribute : Attribute
    {
    }
}
