/*
 * Holds named PolyProperty entries in a plain array that serializes with both Unity and the
 * runtime serializer, and offers dictionary-like access by key. Lookups are linear scans that take
 * the first entry with a matching key. Get and Set fall back to DefaultReferencesHost when no host
 * is passed. Set updates an existing entry or appends a new saved one, while Add always appends,
 * even when the key already exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VoxelBusters.RuntimeSerialization;
using JalleRia.PolySerialization;
using JalleRia;
using System;

#pragma warning disable 1591

[RuntimeSerializable]
[Serializable]
public class PolyPropertiesCollection : IEnumerable<PolyProperty>
{
    public PolyProperty[] Properties=new PolyProperty[0];


    public IPolyReferencesHost DefaultReferencesHost { get; set; }

    public PolyPropertiesCollection()
    {
        
    }

    #region Implementation of IEnumerable

    IEnumerator IEnumerable.GetEnumerator()
    {
        return Properties.GetEnumerator();
    }

    #endregion

    public T Get<T>(string t_lp_Key, T t_DefaultValue, IPolyReferencesHost t_ReferencesHost = null)
    {
        t_ReferencesHost = t_ReferencesHost ?? DefaultReferencesHost;

        // A missing key returns the default without any deserialization. An existing entry can
        // still yield the default when its value is null or does not convert to T.
        var tmpResult = Properties.FirstOrDefault(q => q.Key == t_lp_Key);

        if (tmpResult != null)
        {
            return tmpResult.Get(t_DefaultValue, t_ReferencesHost);
        }

        return t_DefaultValue;
    }


    public void Set(string t_lp_PropertyName, object t_Value, IPolyReferencesHost t_ReferencesHost = null)
    {
        t_ReferencesHost = t_ReferencesHost ?? DefaultReferencesHost;

        var tmpS = Properties.FirstOrDefault(q => q.Key == t_lp_PropertyName);

        if (tmpS == null)
        {
            tmpS = new PolyProperty(t_lp_PropertyName, t_Value, t_ReferencesHost, false);
            Add(tmpS);
        }
        else
        {
            tmpS.Set(t_Value, t_ReferencesHost);
        }
    }

    public PolyProperty GetProperty(string t_lp_PropertyName)
    {
        var t_Result = Properties.FirstOrDefault(q => q.Key == t_lp_PropertyName);
        return t_Result;
    }

    public void Add(PolyProperty t_Property)
    {
        // The array grows by one per call, copying every entry, and keeps insertion order.
        Array.Resize(ref Properties, Properties.Length + 1);
        Properties[Properties.Length - 1] = t_Property;
    }

    public void Clear()
    {
        Properties = new PolyProperty[0];
    }

    public bool ContainsKey(string t_lp_PropertyName)
    {
        return Properties.FirstOrDefault(q => q.Key == t_lp_PropertyName) != null;
    }

    #region Implementation of IEnumerable<out PolyProperty>

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>
    /// An enumerator that can be used to iterate through the collection.
    /// </returns>
    public IEnumerator<PolyProperty> GetEnumerator()
    {
        // Both enumerators walk the same Properties array.
        return Properties.Cast<PolyProperty>().GetEnumerator();
    }

    #endregion
}
