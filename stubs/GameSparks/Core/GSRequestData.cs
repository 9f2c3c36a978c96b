// Stands in for GameSparks' GSRequestData: the fields of a request, added by name.
using System.Collections.Generic;

namespace GameSparks.Core
{
    public class GSRequestData : GSData
    {
        GSRequestData Put(string key, object value)
        {
            this[key] = value;
            return this;
        }

        public GSRequestData AddString(string key, string value)
        {
            return Put(key, value);
        }

        public GSRequestData AddNumber(string key, long value)
        {
            return Put(key, value);
        }

        public GSRequestData AddNumber(string key, double value)
        {
            return Put(key, value);
        }

        public GSRequestData AddBoolean(string key, bool value)
        {
            return Put(key, value);
        }

        public GSRequestData AddObject(string key, GSData value)
        {
            return Put(key, value);
        }

        public GSRequestData AddNumberList(string key, List<int> value)
        {
            return Put(key, value);
        }

        public GSRequestData AddStringList(string key, List<string> value)
        {
            return Put(key, value);
        }

        public GSRequestData AddObjectList(string key, List<GSData> value)
        {
            return Put(key, value);
        }
    }
}
