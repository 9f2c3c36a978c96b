/*
 * Converts configuration strings into enums, numbers, booleans, vectors and colours, and returns a
 * fallback the caller supplies when the text cannot be read. The vector and colour parsers split
 * on ';' and read each part through ParseFloat, so a part that fails to parse becomes 0 rather
 * than the fallback.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Простенький локальный класс для парсинга строк
    /// </summary>
    public static class StringParserUtility
    {
        public static object ParseEnum(Type t_EnumType, string t_lp_Value, object t_Default)
        {
            var sEnumValues = Enum.GetNames(t_EnumType);
            // The match is exact and case-sensitive against the declared names, so numeric text or
            // a null value finds nothing and yields the default.
            var sEnumValue = sEnumValues.FirstOrDefault(q => q==t_lp_Value);
            return sEnumValue != null ? Enum.Parse(t_EnumType, sEnumValue) : t_Default;
        }
        public static double ParseDouble(string t_lp_Value, double t_d_Default)
        {
            double t_Value = t_d_Default;
            // TryParse uses the current culture; when it fails, the out value is discarded and the
            // default is returned.
            return double.TryParse(t_lp_Value, out t_Value) ? t_Value : t_d_Default;
        }
        public static bool ParseBool(string t_lp_Value, bool t_bl_Default)
        {
            bool t_Value = t_bl_Default;
            return bool.TryParse(t_lp_Value, out t_Value) ? t_Value : t_bl_Default;
        }
        public static int ParseInt(string t_lp_Value, int t_n_Default)
        {
            int t_Value = t_n_Default;
            return int.TryParse(t_lp_Value, out t_Value) ? t_Value : t_n_Default;
        }
        public static float ParseFloat(string t_lp_Value, float t_f_Default)
        {
            float t_Value = t_f_Default;
            return float.TryParse(t_lp_Value, out t_Value) ? t_Value : t_f_Default;
        }
        public static Vector2 ParseVector2(string t_lp_Value, Vector2 t_Default)
        {
            if (string.IsNullOrEmpty(t_lp_Value)) return t_Default;
            // Expects at least two parts, so "1.5;2" gives (1.5, 2); only a null or empty string
            // returns the default.
            var q = t_lp_Value.Split(new char[] { ';' });
            return new Vector2(ParseFloat(q[0], 0), ParseFloat(q[1], 0));
        }

        public static Vector3 ParseVector3(string t_lp_Value, Vector3 t_Default)
        {
            if (string.IsNullOrEmpty(t_lp_Value)) return t_Default;
            var q = t_lp_Value.Split(new char[] { ';' });
            return new Vector3(ParseFloat(q[0], 0), ParseFloat(q[1], 0), ParseFloat(q[2], 0));
        }

        public static Color ParseColor(string t_lp_Value, Color t_Default)
        {
            if (string.IsNullOrEmpty(t_lp_Value)) return t_Default;
            var q = t_lp_Value.Split(new char[] { ';' });
            // Four parts are read in r, g, b, a order, so "1;0;0;1" gives opaque red.
            return new Color(ParseFloat(q[0], 0), ParseFloat(q[1], 0), ParseFloat(q[2], 0), ParseFloat(q[3], 0));
        }
    }
}
