/*
 * Singleton whose Recreate calls the Initialise methods of UnityObjectSerializationUtil and then
 * SerializationTypeUtil.
 */
using VoxelBusters.RuntimeSerialization;
using VoxelBusters.RuntimeSerialization.Internal;
using JalleRia;
using JalleRia.PolySerialization;
using UnityEngine;

namespace JalleRia.Serialization.PolySerialization
{
    class PolySerializerCore : LORLEZASingleton<PolySerializerCore>
    {
        public override void Recreate()
        {
            UnityObjectSerializationUtil.Initialise();
            SerializationTypeUtil.Initialise();
        }
    }
    
}
