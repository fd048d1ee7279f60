/*
 * Converts objects to XML strings and back with XmlSerializer, passing the XML through a UTF-8
 * MemoryStream in both directions so the two methods pair up.
 */
#region Using Directives

using System.IO;
using System.Text;
using System.Xml.Serialization;

#endregion

namespace NorbeVex.QueryBuilderLibrary.Helpers
{
    public static class SerializationHelper
    {
        public static string SerializeUsingXmlSerializer(object obj)
        {
            // Types without SerializableAttribute yield an empty string instead of XML.
            if (obj == null || !obj.GetType().IsSerializable)
            {
                return string.Empty;
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                XmlSerializer serializer = new XmlSerializer(obj.GetType());
                serializer.Serialize(memoryStream, obj);
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }

        public static T DeserializeUsingXmlSerializer<T>(string xmlString)
        {
            if (string.IsNullOrEmpty(xmlString) || !typeof(T).IsSerializable)
            {
                // Empty input or a type without SerializableAttribute gives null for reference
                // types and zero for value types.
                return default(T);
            }

            using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlString)))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(memoryStream);
            }
        }
    }
}
