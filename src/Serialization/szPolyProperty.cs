/*
 * Keeps one keyed value, either as a Base64 string in RawValue built by Serializer_Poly with Key
 * as the path prefix or, when DontSave is set, only in memory. ValueHost holds the last value
 * given to Set or Apply. Get returns ValueHost for DontSave entries and otherwise deserializes
 * RawValue again on each call, converting the result to T when needed.
 */
using System;
using JalleRia;
using JalleRia.PolySerialization;
using VoxelBusters.RuntimeSerialization;
using UnityEngine;

#pragma warning disable 1591

namespace JalleRia
{
    [RuntimeSerializable]
    [Serializable]
    public class PolyProperty
    {
        public string Key;
        public string RawValue;
        /// <summary>
        /// Fixed by the constructor; the parameterless one leaves it false.
        /// </summary>
        public bool DontSave{ get; private set; }


public bool IsBinding;
public BindingPath BindingPath;


        private object ValueHost;

        public PolyProperty()
        {
            this.RawValue = null;
        }

        public PolyProperty(string t_lp_Key, bool t_bl_DontSave)
        {
            this.Key = t_lp_Key;
            this.DontSave = t_bl_DontSave;
        }

        public PolyProperty(string t_lp_Key, object t_Value, IPolyReferencesHost t_ReferencesHost, bool t_bl_DontSave)
        {
            this.Key = t_lp_Key;
            this.DontSave = t_bl_DontSave;
            Set(t_Value, t_ReferencesHost);
        }

        public override string ToString()
        {
			return Key.ToStringSafe() + " : " + (ValueHost == null ? RawValue.ToStringSafe() : ValueHost.ToString());
        }

        /// <summary>
        /// Only the value fields are copied; Key and DontSave of this property stay unchanged.
        /// </summary>
        public void Apply(PolyProperty t_Another)
        {
            this.RawValue = t_Another.RawValue;
            this.ValueHost = t_Another.ValueHost;
        }

        public void Set(object t_Source, IPolyReferencesHost t_ReferencesHost = null)
        {
            if (!DontSave)
            {
                // RawValue is not updated when DontSave is set.
                RawValue = Serializer_Poly.Serialize(Key, t_Source, t_ReferencesHost);
            }
            ValueHost = t_Source;

        }

        public T Get<T>( T t_DefaultValue, IPolyReferencesHost t_ReferencesHost = null)
            
        {
            var t_lp_Source = DontSave ? ValueHost : Serializer_Poly.Deserialize<object>( RawValue, t_ReferencesHost);

            if (t_lp_Source == null)
            {
                return t_DefaultValue;
            }
            
            if (t_lp_Source is T)
            {
                return (T)(t_lp_Source ?? t_DefaultValue); // see default struct or class value : http://msdn.microsoft.com/ru-ru/library/xsa4321w.aspx
            }

         
			// Used when the value is not already a T. For example, a stored int 3 read as float
			// gives 3f, and any conversion failure returns the default.
			try
            {
                    return (T)(System.Convert.ChangeType(t_lp_Source, typeof(T)) ?? t_DefaultValue);
            }
            catch
            {
                return t_DefaultValue;
            }
        }
    }
}
