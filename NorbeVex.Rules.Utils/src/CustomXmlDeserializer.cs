/*
 * Rebuilds objects from the XML written by CustomXmlSerializer. Deserialize loads the type cache
 * into the types map, then Read walks the Object element recursively, handling a null marker, a
 * back-reference, a text value, an array, or an object built without its constructor whose fields
 * are matched by declaring-type:name keys. Each array and object is registered under its id before
 * its children are read, so references back into it resolve.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// Rebuilds the object graph that <see cref="CustomXmlSerializer"/> wrote: objects are created
    /// without running their constructors and their fields set from the XML; a field the type no
    /// longer has is skipped, and one the XML lacks keeps its default.
    /// </summary>
    public class CustomXmlDeserializer
    {
        /// <summary>
        /// Objects built so far, keyed by id attribute, looked up when an element carries ref.
        /// </summary>
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();
        /// <summary>
        /// Resolved types keyed by the t attribute text, which is either a cache id like #0 or an
        /// assembly-qualified name.
        /// </summary>
        private readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>
        /// Reads the object of the XML; version is the version the caller reads.
        /// </summary>
        public static object Deserialize(string xml, int version)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            var deserializer = new CustomXmlDeserializer();
            // Present only when the serializer used it; otherwise each t holds a full type name
            // that GetType resolves and stores on first use.
            XmlElement cache = document.DocumentElement["TypeCache"];
            if (cache != null)
            {
                foreach (XmlElement entry in cache.ChildNodes.OfType<XmlElement>())
                {
                    deserializer.types[entry.GetAttribute("id")] = ResolveType(entry.GetAttribute("name"));
                }
            }

            return deserializer.Read(document.DocumentElement["Object"]);
        }

        private object Read(XmlElement element)
        {
            if (element.GetAttribute("null") == "1")
            {
                return null;
            }

            // A ref names an element read earlier in document order, since an object's full body
            // is written at its first occurrence.
            if (element.HasAttribute("ref"))
            {
                return this.objects[element.GetAttribute("ref")];
            }

            Type type = this.GetType(element.GetAttribute("t"));
            if (CustomXmlSerializer.IsText(type))
            {
                return FromText(element.InnerText, type);
            }

            XmlElement[] children = element.ChildNodes.OfType<XmlElement>().ToArray();
            if (type.IsArray)
            {
                // Length comes from the length attribute; child i fills index i.
                Array array = Array.CreateInstance(type.GetElementType(), int.Parse(element.GetAttribute("length"), CultureInfo.InvariantCulture));
                // Registered before the items are read so an item referring back to this array
                // finds it.
                this.Remember(element, array);
                for (int i = 0; i < children.Length; i++)
                {
                    array.SetValue(this.Read(children[i]), i);
                }

                return array;
            }

            // No constructor runs, so fields the XML lacks keep their type defaults (zero or
            // null), not initializer values.
            object instance = FormatterServices.GetUninitializedObject(type);
            this.Remember(element, instance);
            // Keys are DeclaringType.Name:field name, so base and derived fields of the same name
            // stay apart; an XML field with no match, such as one removed from the type, is
            // skipped.
            Dictionary<string, FieldInfo> fields = CustomXmlSerializer.GetFields(type).ToDictionary(CustomXmlSerializer.FieldKey);
            foreach (XmlElement child in children)
            {
                FieldInfo field;
                if (fields.TryGetValue(child.GetAttribute("n"), out field))
                {
                    field.SetValue(instance, this.Read(child));
                }
            }

            return instance;
        }

        private void Remember(XmlElement element, object instance)
        {
            if (element.HasAttribute("id"))
            {
                this.objects[element.GetAttribute("id")] = instance;
            }
        }

        private Type GetType(string name)
        {
            Type type;
            if (this.types.TryGetValue(name, out type))
            {
                return type;
            }

            type = ResolveType(name);
            this.types[name] = type;
            return type;
        }

        /// <summary>
        /// Tries Type.GetType with the full name first, then searches the loaded assemblies for the
        /// part before the first ", ".
        /// </summary>
        private static Type ResolveType(string assemblyQualifiedName)
        {
            Type type = Type.GetType(assemblyQualifiedName, false);
            if (type != null)
            {
                return type;
            }

            // Types of assemblies loaded from a file are found among the loaded assemblies.
            string fullName = assemblyQualifiedName.Split(new[] { ", " }, StringSplitOptions.None)[0];
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName, false);
                if (type != null)
                {
                    return type;
                }
            }

            // Throws rather than returning null, so an unknown type stops the whole read.
            throw new SerializationException("The type " + assemblyQualifiedName + " cannot be found.");
        }

        private static object FromText(string text, Type type)
        {
            if (typeof(Type).IsAssignableFrom(type))
            {
                return ResolveType(text);
            }

            if (type == typeof(string))
            {
                return text;
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }

            if (type == typeof(DateTime))
            {
                // Round-trip kind keeps the Utc, Local or Unspecified kind that the "o" format
                // wrote.
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            if (type == typeof(DateTimeOffset))
            {
                return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            if (type == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }

            if (type == typeof(Guid))
            {
                return new Guid(text);
            }

            if (type == typeof(IntPtr))
            {
                return new IntPtr(long.Parse(text, CultureInfo.InvariantCulture));
            }

            if (type == typeof(UIntPtr))
            {
                return new UIntPtr(ulong.Parse(text, CultureInfo.InvariantCulture));
            }

            // Other primitives and decimal go through Convert with the invariant culture, matching
            // how ToText wrote them.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
