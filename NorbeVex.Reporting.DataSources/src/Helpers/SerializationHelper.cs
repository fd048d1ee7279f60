using System;
using System.IO;
using System.Xml.Serialization;

namespace NorbeVex.Reporting.DataSources.Helpers
{
    /// <summary>
    /// Helper class for Object Serialization and Deserialization
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>
        /// Seriailize an Object to Xml
        /// </summary>
        /// <param name="obj">Object to be serialized</param>
        /// <returns>Serialized Object as an Xml string</returns>
        public static string SerializeObject(object obj)
        {
            // obj must not be null; its runtime type, not the declared type, decides the XML
            // shape.
            XmlSerializer xs = new XmlSerializer(obj.GetType());

            using (MemoryStream ms = new MemoryStream())
            {
                xs.Serialize(ms, obj);
                // Rewinds so the reader starts at the beginning of the written XML rather than at
                // the end.
                ms.Seek(0, SeekOrigin.Begin);

                // The reader detects the encoding from the stream, so any byte order mark written
                // by the serializer is not returned as text.
                return new StreamReader(ms).ReadToEnd();
            }
        }



        /// <summary>
        /// Deserialize an Object from an Xml string
        /// </summary>
        /// <typeparam name="T">Type definition of the Object being deserialized</typeparam>
        /// <param name="objectXmlString">Xml string of the serialized Object</param>
        /// <returns>The de-serialized Object</returns>
        public static object DeSerializeObject<T>(string objectXmlString)
        {
            // Built before the try, so a type that XmlSerializer cannot handle throws instead of
            // returning null.
            XmlSerializer xs = new XmlSerializer(typeof(T));
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (StreamWriter sw = new StreamWriter(ms))
                    {
                        // Text goes through a StreamWriter and is flushed before rewinding,
                        // otherwise the stream could still be empty when read.
                        sw.Write(objectXmlString);
                        sw.Flush();
                        ms.Seek(0, SeekOrigin.Begin);

                        return (T)xs.Deserialize(ms);
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // Malformed or mismatched XML comes back as null rather than an exception; callers
                // must check the result.
                return null;
            }
        }
    }
}
