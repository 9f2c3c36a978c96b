using System;
using VoxelBusters.RuntimeSerialization;
using VoxelBusters.RuntimeSerialization.Internal;
using JalleRia;
using JalleRia.PolySerialization;
using UnityEngine;

namespace JalleRia.Serialization.PolySerialization.Gates
{
    public class PolySerializer_ObjectReference : IRuntimeSerializableExtension
    {

        public IPolyReferencesHost ReferencesHost { get; private set; }
        public string PathPrefix { get; set; }



        public const string kReferenceKey = "refKey";


        public PolySerializer_ObjectReference(IPolyReferencesHost t_ReferencesHost, string t_lp_PathPrefix)
        {
            this.ReferencesHost = t_ReferencesHost;
            this.PathPrefix = t_lp_PathPrefix;
        }

        #region Overrides of IRuntimeSerializableExtension

        /// <summary>
        /// Gets called when application requests an instance of a runtime serializable class object having a serialized data.
        /// </summary>
        public override object CreateInstance(RuntimeSerializationInfo _info)
        {
            // Read property value
            var _refKey = _info.GetValue<string>(kReferenceKey, true);
            
            var retValue = ReferencesHost.GetReference(_refKey);
            
            return retValue;
        }

        /// <summary>
        /// Gets called when object is serialized and writes its data to associated RuntimeSerializationInfo property.
        /// </summary>
        public override void WriteSerializationData(object _object, RuntimeSerializationInfo _info)
        {
            var t_UnityObject = _object as UnityEngine.Object;

            var t_RefKey=ReferencesHost.AddReference(t_UnityObject,  PathesUtility.NextProperty(this.PathPrefix, _info.Path ));

            _info.AddValue(kReferenceKey, t_RefKey, true);
        }

        /// <summary>
        /// Gets called when object is deserialized and hands over serialized data to associated RuntimeSerializationInfo property to user.
        /// </summary>
        public override object ReadSerializationData(object _object, RuntimeSerializationInfo _info)
        {
            return _object;
        }

        #endregion
    }
}
