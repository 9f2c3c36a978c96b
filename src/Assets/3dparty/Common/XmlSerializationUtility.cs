/*
 * Converts objects of a type to and from XML text with XmlSerializer. Loading reads through an
 * XmlReader whose resolver is null, so external resources that the XML refers to are not fetched.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Common
{
    public class XmlSerializationUtility
    {
        public static T LoadFromText<T>(string t_lp_Text)
        {
            var serializer = new XmlSerializer(typeof(T));
            var settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            return (T)serializer.Deserialize(XmlReader.Create(new StringReader(t_lp_Text), settings));
        }

        public static string SaveToTxt<T>(T t_Object)
        {
            var t_SerializerObj = new XmlSerializer(typeof(T));
            var t_Stream = new StringWriter();
            t_SerializerObj.Serialize(t_Stream, t_Object);
            return t_Stream.ToString();
        }
    }
}
