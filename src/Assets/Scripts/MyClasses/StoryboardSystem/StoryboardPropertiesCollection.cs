/*
 * Holds a list of keyed storyboard properties whose values are kept either as text (or an
 * AnimationCurve) or as a BindingPath. Set turns a source object into that stored form. The
 * implicit conversions turn it back into vectors, a color, numbers, a bool, a string or a curve,
 * and ToEnum into an enum, reading from BindingsCore instead whenever IsBinding is set. The
 * collection's Set adds or updates by key, GetValue looks up by key with a fallback, and
 * enumeration walks Properties in insertion order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BindingSystem;
using UnityEngine;
using UnityEngine.UI;

namespace StoryboardSystem.Common
{
    /// <summary>
    /// Коллекция хранящая свойства для Applicator'а 
    /// </summary>
    [System.Serializable]
    public class StoryboardPropertiesCollection : IEnumerable, IEnumerable<StoryboardPropertiesCollection.StoryboardProperty>
    {
        [System.Serializable]
        public class StoryboardProperty
        {
            [System.Serializable]
            public class StoryboardProperty_Value
            {
                /// <summary>
                /// When true, every conversion and ToEnum read through BindingPath and ignore Raw;
                /// Set never changes this flag.
                /// </summary>
                public bool IsBinding;
                /// <summary>
                /// Text written by Set: vectors and colors as components joined by ';', other
                /// supported values by ToString, null when Set received null.
                /// </summary>
                public string Raw;
                /// <summary>
                /// Holds curves only; Set leaves Raw untouched for a curve, and null input clears
                /// Raw but not this field.
                /// </summary>
                public AnimationCurve Raw_AnimationCurve;
                public BindingPath BindingPath;

                /// <summary>
                /// Picks a branch by runtime type, sending enums, primitives and strings through
                /// ToString. Any other type throws NotImplementedException, so unsupported values
                /// must not reach the collection's Set, GetValue's default or the two-argument
                /// constructor.
                /// </summary>
                public void Set(object t_Source)
                {
                    if (t_Source == null)
                    {
                        Raw = null;
                    }
                    else if (t_Source.GetType().IsEnum)
                    {
                        Raw = t_Source.ToString();
                    }
                    else if (t_Source.GetType().IsPrimitive)
                    {
                        Raw = t_Source.ToString();
                    }
                    else if (t_Source is string)
                    {
                        Raw = t_Source.ToString();
                    }
                    else if (t_Source is Vector2)
                    {
                        var t_Vector = (Vector2)t_Source;
                        // Example: Vector2(1.5, 2) becomes "1.5;2" under a culture using '.' as
                        // decimal separator; the Vector2 conversion splits on ';' and parses with
                        // the same current culture.
                        Raw = string.Format("{0};{1}", t_Vector.x, t_Vector.y);
                    }
                    else if (t_Source is Vector3)
                    {
                        var t_Vector = (Vector3)t_Source;
                        Raw = string.Format("{0};{1};{2}", t_Vector.x, t_Vector.y, t_Vector.z);
                    }
                    else if (t_Source is Color)
                    {
                        var t_Color = (Color) t_Source;
                        // Stored in r;g;b;a order, which the Color conversion reads back by index.
                        Raw = string.Format("{0};{1};{2};{3}",t_Color.r,t_Color.g,t_Color.b,t_Color.a);
                    }
                    else if (t_Source is AnimationCurve)
                    {
                        Raw_AnimationCurve = t_Source as AnimationCurve;
                    }
                    else
                    {
                        throw new System.NotImplementedException(string.Format("public static implicit operator StoryboardProperty_Value(object t_Source) where t_Source is {0}", t_Source.GetType().Name));
                    }
                }

                /// <summary>
                /// Parses by member name, matching the ToString text Set stores for an enum, so a
                /// stored "Left" parses back to that member; a null Raw makes Enum.Parse throw.
                /// </summary>
                public T ToEnum<T>()
                {
                    if (IsBinding)
                    {
                        return BindingsCore.GetValue<T>(BindingPath);
                    }
                    else
                    {
                        return (T)System.Enum.Parse(typeof(T), Raw);
                    }
                }
                /// <summary>
                /// Equality looks only at Raw, so values differing just in curve, binding flag or
                /// path compare equal; two nulls are equal, one null is not.
                /// </summary>
                public static bool operator ==(StoryboardProperty_Value t_A, StoryboardProperty_Value t_B)
                {
                    if (ReferenceEquals(t_A, t_B)) return true;
                    if (ReferenceEquals(t_A, null) || ReferenceEquals(t_B, null)) return false;
                    return t_A.Raw==t_B.Raw;
                }
                public static bool operator !=(StoryboardProperty_Value t_A, StoryboardProperty_Value t_B)
                {
                    return !(t_A==t_B);
                }

                /// <summary>
                /// Every conversion follows this pattern: bound values come from BindingsCore by
                /// BindingPath, literal ones are parsed from Raw. A null argument or too few ';'
                /// parts throws, e.g. "1;2" into Vector3 fails at q[2].
                /// </summary>
                public static implicit operator Vector3(StoryboardProperty_Value t_Value)
                {
                    if (t_Value.IsBinding)
                    {
                        return BindingsCore.GetValue<Vector3>(t_Value.BindingPath);
                    }
                    else
                    {
                        var q = t_Value.Raw.Split(new char[] {';'});
                        return new Vector3(float.Parse(q[0]), float.Parse(q[1]), float.Parse(q[2]));
                    }
                }
                public static implicit operator Vector2(StoryboardProperty_Value t_Value)
                {
                    if (t_Value.IsBinding)
                    {
                        return BindingsCore.GetValue<Vector2>(t_Value.BindingPath);
                    }
                    else
                    {
                        var q = t_Value.Raw.Split(new char[] { ';' });
                        return new Vector2(float.Parse(q[0]), float.Parse(q[1]));
                    }
                }
                public static implicit operator string(StoryboardProperty_Value t_Value)
                {
                    if (t_Value.IsBinding)
                    {
                        return BindingsCore.GetValue<string>(t_Value.BindingPath);
                    }
                    else
                    {
                        return t_Value.Raw;
                    }
                }
                public static implicit operator bool(StoryboardProperty_Value t_Value)
                {
                    if (t_Value.IsBinding)
                    {
                        return BindingsCore.GetValue<bool>(t_Value.BindingPath);
                    }
                    else
                    {
                        // bool.Parse accepts the "True"/"False" text that Set stores for a bool.
                        return bool.Parse(t_Value.Raw);
                    }
                }
                public static implicit operator int(StoryboardProperty_Value t_Value)
                {
                    if (t_Value.IsBinding)
                    {
                        return BindingsCore.GetValue<int>(t_Value.BindingPath);
                    }
                    else
                    {
                        return int.Parse(t_Value.Raw);
                    }
                }
                public static implicit operator double(StoryboardProperty_Value t_Value)
                {
                    if (t_Value.IsBinding)
                    {
                        return BindingsCore.GetValue<double>(t_Value.BindingPath);
                    }
                    else
                    {
                        return double.Parse(t_Value.Raw);
                    }
                }
                public static implicit operator float(StoryboardProperty_Value t_Value)
                {
                    if (t_Value.IsBinding)
                    {
                        return BindingsCore.GetValue<float>(t_Value.BindingPath);
                    }
                    else
                    {
                        return float.Parse(t_Value.Raw);
                    }
                }
                public static implicit operator AnimationCurve(StoryboardProperty_Value t_Value)
                {
                    if (t_Value.IsBinding)
                    {
                        return BindingsCore.GetValue<AnimationCurve>(t_Value.BindingPath);
                    }
                    else
                    {
                        return t_Value.Raw_AnimationCurve;
                    }
                }
                public static implicit operator Color(StoryboardProperty_Value t_Value)
                {
                    if (t_Value.IsBinding)
                    {
                        return BindingsCore.GetValue<Color>(t_Value.BindingPath);
                    }
                    else
                    {
                        var q = t_Value.Raw.Split(new char[] { ';' });
                        return new Color(float.Parse(q[0]), float.Parse(q[1]), float.Parse(q[2]), float.Parse(q[3]));
                    }
                }
            }

            /// <summary>
            /// Matched with ==, which is ordinal and case-sensitive, by GetValue and the
            /// collection's Set.
            /// </summary>
            public string Key;
            public StoryboardProperty_Value Value;

            /// <summary>
            /// Value stays null until assigned, and Apply dereferences it.
            /// </summary>
            public StoryboardProperty()
            {
                Value = null;
            }

            public StoryboardProperty(string t_lp_Key, object t_Value)
            {
                Key = t_lp_Key;
                Value = new StoryboardProperty_Value();
                Value.Set(t_Value);
            }

            /// <summary>
            /// Copies only Raw and Raw_AnimationCurve from the other property; this property's Key,
            /// IsBinding and BindingPath stay unchanged.
            /// </summary>
            public void Apply(StoryboardProperty t_Another)
            {
                Value.Raw = t_Another.Value.Raw;
                Value.Raw_AnimationCurve = t_Another.Value.Raw_AnimationCurve;
            }
        }

        /// <summary>
        /// Add order is enumeration order; duplicate keys can be added, but lookups by key only
        /// ever find the first.
        /// </summary>
        public List<StoryboardProperty> Properties = new List<StoryboardProperty>();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Properties.GetEnumerator();
        }

        /// <summary>
        /// Returns the stored value object itself when the key exists, so changes to it persist.
        /// Otherwise it builds a detached value from the default that is never added to Properties,
        /// and an unsupported default type throws only in that case.
        /// </summary>
        public StoryboardProperty.StoryboardProperty_Value GetValue(string t_lp_Key, object t_DefaultValue)
        {
            var q = Properties.FirstOrDefault(q2 => q2.Key == t_lp_Key);
            if (q != null) return q.Value;
            var t_Property=new StoryboardProperty.StoryboardProperty_Value();
            t_Property.Set(t_DefaultValue);
            return t_Property;
        }

        public IEnumerator<StoryboardProperty> GetEnumerator()
        {
            return Properties.GetEnumerator();
        }

        public void Add(StoryboardProperty t_Property)
        {
            Properties.Add(t_Property);
        }

        /// <summary>
        /// Updates the first property with that key in place, keeping its position, or appends a
        /// new one; an existing value's IsBinding is not reset, so a bound property stays bound.
        /// </summary>
        public void Set(string t_lp_PropertyName, object t_Value)
        {
            var q = Properties.FirstOrDefault(q2 => q2.Key == t_lp_PropertyName);
            if (q == null)
            {
                q = new StoryboardProperty(t_lp_PropertyName, t_Value);
                Add(q);
            }
            else
            {
                q.Value.Set(t_Value);
            }
        }
    }
}
