/*
 * Converts objects of type T to and from XML text with XmlSerializer.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace JalleRia
{
    public class Serializer_Xml
    {
        public static T Deserialize<T>(string t_lp_Text)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            XmlReaderSettings settings = new XmlReaderSettings();
            // Input with a DTD makes the reader throw XmlException instead of processing it, and
            // no resolver fetches external resources.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(new StringReader(t_lp_Text), settings))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        public static string Serialize<T>(T t_Object)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringWriter sw = new StringWriter();

            serializer.Serialize(sw, t_Object);

            return sw.ToString();
        }
    }
}
