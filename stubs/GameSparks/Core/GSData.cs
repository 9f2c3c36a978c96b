// Stands in for GameSparks' GSData: the data of a request, an answer or a message, as a dictionary whose nested objects are GSData and lists are List<object>.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameSparks.Core
{
    /// <summary>
    /// Here the GSData is the dictionary itself, so BaseData returns this object; GameSparks'
    /// GSData wraps a separate dictionary, and BaseData returns that one.
    /// </summary>
    public class GSData : Dictionary<string, object>
    {
        public GSData()
        {
        }

        public GSData(IDictionary<string, object> data) : base(data)
        {
        }

        public IDictionary<string, object> BaseData
        {
            get { return this; }
        }

        public string JSON
        {
            get { return GSJson.To(this); }
        }

        object Value(string key)
        {
            object value;
            return TryGetValue(key, out value) ? value : null;
        }

        static bool IsNumber(object value)
        {
            return value is long || value is int || value is double || value is float || value is short || value is byte || value is decimal || value is ulong || value is uint;
        }

        public string GetString(string key)
        {
            object value = Value(key);
            if (value == null || value is string) return (string)value;
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int? GetInt(string key)
        {
            object value = Value(key);
            return IsNumber(value) ? Convert.ToInt32(value) : (int?)null;
        }

        public long? GetLong(string key)
        {
            object value = Value(key);
            return IsNumber(value) ? Convert.ToInt64(value) : (long?)null;
        }

        public float? GetFloat(string key)
        {
            object value = Value(key);
            return IsNumber(value) ? Convert.ToSingle(value) : (float?)null;
        }

        public double? GetDouble(string key)
        {
            object value = Value(key);
            return IsNumber(value) ? Convert.ToDouble(value) : (double?)null;
        }

        public bool? GetBoolean(string key)
        {
            object value = Value(key);
            return value is bool ? (bool)value : (bool?)null;
        }

        static GSData AsData(object value)
        {
            GSData data = value as GSData;
            if (data != null) return data;
            IDictionary<string, object> dictionary = value as IDictionary<string, object>;
            return dictionary != null ? new GSData(dictionary) : null;
        }

        public GSData GetObject(string key)
        {
            return AsData(Value(key));
        }

        // The objects of a list, each as GSData.
        public List<object> GetObjectList(string key)
        {
            IEnumerable<object> list = Value(key) as IEnumerable<object>;
            if (list == null) return null;
            List<object> result = new List<object>();
            foreach (object item in list) result.Add(AsData(item));
            return result;
        }

        public List<string> GetStringList(string key)
        {
            IEnumerable<object> list = Value(key) as IEnumerable<object>;
            if (list == null) return null;
            List<string> result = new List<string>();
            foreach (object item in list) result.Add(item == null ? null : Convert.ToString(item, CultureInfo.InvariantCulture));
            return result;
        }
    }

    // Stands in for GameSparks' GSObject: an answer as the transport hands it to a request's BuildResponse.
    public class GSObject : GSData
    {
        public GSObject(IDictionary<string, object> data) : base(data)
        {
        }
    }
}
