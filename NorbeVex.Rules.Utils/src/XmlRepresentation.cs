/*
 * Holds serialized XML text and provides static helpers that convert objects to and from it
 * through CustomXmlSerializer and CustomXmlDeserializer. Each helper switches the current thread
 * to invariant culture for the call, then restores the previous culture.
 */
using System.Globalization;
using System.Threading;

namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// As Xml
    /// </summary>
    public class XmlRepresentation : IStorageModel
    {
        public string Xml;

        public XmlRepresentation()
        {
        }

        public XmlRepresentation(string value)
        {
            Xml = value;
        }

        public override string ToString()
        {
            return Xml;
        }

        public static object FromXML(string xml)
        {
            // Uses the static XmlSerialisationVersion, so changing that field affects every later
            // call here and in ToXML(obj).
            return FromXML(xml, XmlSerialisationVersion);
        }

        public static object FromXML(string xml, int version)
        {
            var current = Thread.CurrentThread.CurrentCulture;
            // Invariant culture makes any culture-dependent formatting inside the deserializer
            // follow the same rules whatever the thread's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            var objReturn = CustomXmlDeserializer.Deserialize(xml, version);
            Thread.CurrentThread.CurrentCulture = current;

            return objReturn;
        }

        public static string ToXML<T>(T obj)
        {
            return ToXML(obj, XmlSerialisationVersion);
        }

        public static string ToXML<T>(T obj, int version)
        {
            var current = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            var objReturn = CustomXmlSerializer.Serialize(obj, version, "Rules");
            Thread.CurrentThread.CurrentCulture = current;

            return objReturn;
        }

        public static int XmlSerialisationVersion = 1;
    }
}
