/*
 * Converts objects to and from XML strings with XmlSerializer, DataContractSerializer or
 * NetDataContractSerializer, and copies objects by a NetDataContractSerializer round trip.
 * Serialize and Deserialize<T> both route to the DataContractSerializer pair, so their outputs and
 * inputs match. SerializeWithType wraps that data contract XML in an element that records the
 * type's full name and assembly name, which DeserializeWithType resolves to read the object back
 * without a type argument. Null values serialize to an empty string, and null or empty strings
 * read back as null or default(T). No state is shared: each call builds its own serializer, writer
 * and reader.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace NorbeVex.Library
{
    /// <summary>
    /// Provides wrapper for System.Xml.Serialization.XmlSerializer
    /// </summary>
    public static class CelloXmlSerializer
    {
        /// <summary>
        /// Serializes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string Serialize(object value)
        {
            // Uses the data contract form, so text from Serialize is meant to be read back with
            // Deserialize<T> or DeserializeUsingDataContract<T>.
            return SerializeUsingDataContract(value);
        }

        /// <summary>
        /// Serializes using XML serializer.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string SerializeUsingXmlSerializer(object value)
        {
            // An empty result means either a null value or a runtime type not marked
            // [Serializable]; callers cannot tell these cases apart.
            if (value == null || !value.GetType().IsSerializable)
                return string.Empty;

            using (MemoryStream ms = new MemoryStream())
            {
                XmlSerializer xmls = new XmlSerializer(value.GetType());
                xmls.Serialize(ms, value);

                // The stream bytes are decoded as UTF-8 to produce the returned string.
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// Serializes using data contract.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string SerializeUsingDataContract(object value)
        {
            if (value == null)
                return string.Empty;

            // The serializer is built for the runtime type, not the declared one, so a reader must
            // use that type or one with the same data contract root name.
            DataContractSerializer dcs = new DataContractSerializer(value.GetType());
            using (StringWriter stw = new StringWriter(CultureInfo.InvariantCulture))
            using (XmlTextWriter xtw = new XmlTextWriter(stw))
            {
                dcs.WriteObject(xtw, value);
                return stw.ToString();
            }
        }

        /// <summary>
        /// Extension method; the NetDataContractSerializer writes CLR type and assembly information
        /// into the XML, which lets DeserializeUsingNetDataContractSerializer rebuild the object
        /// without being given a type.
        /// </summary>
        public static string SerializeUsingNetDataContractSerializer(this object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            NetDataContractSerializer dcs = new NetDataContractSerializer();
            using (StringWriter stw = new StringWriter(CultureInfo.InvariantCulture))
            using (XmlTextWriter xtw = new XmlTextWriter(stw))
            {
                dcs.WriteObject(xtw, value);
                return stw.ToString();
            }
        }

        /// <summary>
        /// Serializes the type of the with.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string SerializeWithType(object value)
        {
            if (value == null)
                return string.Empty;

            // The body is the data contract XML from Serialize; an empty string here can only come
            // from a null value.
            string xmlValue = Serialize(value);
            if (string.IsNullOrEmpty(xmlValue))
            {
                return string.Empty;
            }
            Type type = value.GetType();

            //create xml with xmlroot as type name
            XmlDocument doc = new XmlDocument();
            // The root element takes the short type name and its attributes hold the full name,
            // e.g. type Shop.Order in assembly Shop.Model yields <Order TypeName="Shop.Order"
            // AssemblyName="Shop.Model">…</Order>.
            XmlElement root = doc.CreateElement(type.Name);
            doc.AppendChild(root);
            root.SetAttribute("TypeName", type.FullName);
            root.SetAttribute("AssemblyName", type.Assembly.GetName().Name);
            // Setting InnerText stores the serialized XML as escaped text rather than child
            // elements, so DeserializeWithType reads it back as a single string through InnerText.
            root.InnerText = xmlValue;

            return doc.InnerXml;
        }
        /// <summary>
        /// Deserializes the specified XML string.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xmlString">The XML string.</param>
        /// <returns></returns>
        public static T Deserialize<T>(string xmlString)
        {
            return DeserializeUsingDataContract<T>(xmlString);
        }

        /// <summary>
        /// Deserializes using XML serializer.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xmlString">The XML string.</param>
        /// <returns></returns>
        public static T DeserializeUsingXmlSerializer<T>(string xmlString)
        {
            // Mirrors the check in SerializeUsingXmlSerializer: if T is not marked [Serializable],
            // the method returns default(T) without parsing.
            if (string.IsNullOrEmpty(xmlString) || !(typeof(T).IsSerializable))
                return default(T);


            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xmlString)))
            {
                XmlSerializer xmls = new XmlSerializer(typeof(T));

                return (T)xmls.Deserialize(ms);
            }
        }

        /// <summary>
        /// Deserializes using data contract.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xmlString">The XML string.</param>
        /// <returns></returns>
        public static T DeserializeUsingDataContract<T>(this string xmlString)
        {
            if (string.IsNullOrEmpty(xmlString))
                return default(T);

            DataContractSerializer dcs = new DataContractSerializer(typeof(T));
            using (StringReader st = new StringReader(xmlString))
            using (XmlTextReader xtr = new XmlTextReader(st))
            {
                // With DtdProcessing.Prohibit, the reader throws an XmlException if the input
                // contains a DTD.
                xtr.DtdProcessing = DtdProcessing.Prohibit;
                return (T)dcs.ReadObject(xtr);
            }
        }
        /// <summary>
        /// Returns the deserialized object using .net data contract serilaizer
        /// </summary>
        /// <param name="xmlString"></param>
        /// <returns></returns>
        public static object DeserializeUsingNetDataContractSerializer(this string xmlString)
        {
            if (string.IsNullOrEmpty(xmlString))
            {
                return null;
            }
            // XmlDictionaryReaderQuotas.Max raises the reader's limits on depth, string length and
            // array length to their maximum values.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xmlString)))
            using (XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(stream, XmlDictionaryReaderQuotas.Max))
            {
                NetDataContractSerializer dcs = new NetDataContractSerializer();
                // Passing false skips the check of the root element name, so any root the
                // serializer can resolve from the embedded type information is accepted.
                return dcs.ReadObject(reader, false);
            }
        }
        /// <summary>
        /// Deserializes the type of the with.
        /// </summary>
        /// <param name="xmlString">The XML string.</param>
        /// <returns></returns>
        public static object DeserializeWithType(string xmlString)
        {
            if (string.IsNullOrEmpty(xmlString))
                return null;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlString);

            XmlElement root = doc.DocumentElement;
            // All three of the body text, AssemblyName and TypeName must be present; otherwise the
            // method returns null.
            if (!string.IsNullOrEmpty(root.InnerText) && !string.IsNullOrEmpty(root.GetAttribute("AssemblyName")) &&
                !string.IsNullOrEmpty(root.GetAttribute("TypeName")))
            {
                // Builds an assembly-qualified name such as "Shop.Order, Shop.Model"; with
                // throwOnError set to true, a name that cannot be resolved throws rather than
                // returning null.
                Type type = Type.GetType(root.GetAttribute("TypeName") + ", " + root.GetAttribute("AssemblyName"), true);

                if (type != null)
                {
                    //deserialize and return the object
                    object obj = null;
                    DataContractSerializer dcs = new DataContractSerializer(type);
                    // InnerText returns the unescaped XML written by SerializeWithType, which is
                    // parsed again as a separate document.
                    using (StringReader st = new StringReader(root.InnerText))
                    using (XmlTextReader xtr = new XmlTextReader(st))
                    {
                        xtr.DtdProcessing = DtdProcessing.Prohibit;
                        obj = dcs.ReadObject(xtr);
                    }
                    return obj;
                }
            }

            return null;
        }

        /// <summary>
        /// Clones the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static object Clone(object value)
        {
            if (value == null)
                return null;
            // Serializing and then deserializing produces a new object graph of the same runtime
            // type, so the value's types must be supported by NetDataContractSerializer.
            return DeserializeUsingNetDataContractSerializer(
                SerializeUsingNetDataContractSerializer(value)
            );
        }

        /// <summary>
        /// Clones the specified value.
        /// </summary>
        /// <typeparam name="T">Type of the object</typeparam>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static T Clone<T>(object value) where T : class
        {
            if (value == null)
                return default(T);
            // The "as T" cast returns null instead of throwing when the copied object is not a T.
            return DeserializeUsingNetDataContractSerializer(
                SerializeUsingNetDataContractSerializer(value)
                ) as T;
        }
    }
}
