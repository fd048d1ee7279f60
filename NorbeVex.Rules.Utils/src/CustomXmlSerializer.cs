/*
 * Writes an object graph to XML for CustomXmlDeserializer. Serialize builds a root with a version
 * attribute, an optional TypeCache element and an Object element, then Write recurses: null gets a
 * null marker, text types become element text, arrays get one child per item and other objects one
 * per field. GetFields, FieldKey and IsText are shared with the deserializer so both agree on
 * fields, their names and which types are text. The id maps live for one Serialize call, since
 * each call creates a fresh serializer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// Writes an object graph to XML by its fields, public or not, so that
    /// <see cref="CustomXmlDeserializer"/> rebuilds the same graph: a type's fields are written
    /// with those of its base types (unless it carries <see cref="XmlIgnoreBaseTypeAttribute"/>),
    /// less [NonSerialized] and [XmlIgnore] members and event handlers. With graph serialization an
    /// object met twice is written once and referred to by its id; with the type cache each type's
    /// name is written once. The root type's <see cref="CustomXmlSerializationOptionsAttribute"/>
    /// sets these options.
    /// </summary>
    public class CustomXmlSerializer
    {
        /// <summary>
        /// How a graph is written.
        /// </summary>
        public class SerializationOptions
        {
            /// <summary>
            /// When set, each distinct type's name is written once in TypeCache and elements refer
            /// to it by a short id such as #0.
            /// </summary>
            public bool UseTypeCache = true;

            /// <summary>
            /// When set, a reference object met again is written as a ref to its first element,
            /// which also lets cycles end instead of recursing forever.
            /// </summary>
            public bool UseGraphSerialization = true;
        }

        private readonly XmlDocument document = new XmlDocument();
        private readonly SerializationOptions options;
        /// <summary>
        /// Keyed by reference identity, not Equals, so equal but distinct objects each get their
        /// own id.
        /// </summary>
        private readonly Dictionary<object, int> ids = new Dictionary<object, int>(new ReferenceComparer());
        private readonly Dictionary<Type, int> typeIds = new Dictionary<Type, int>();
        private XmlElement typeCache;

        private CustomXmlSerializer(SerializationOptions options)
        {
            this.options = options;
        }

        /// <summary>
        /// Writes the object under a root element of the given name, marked with the version.
        /// </summary>
        public static string Serialize(object obj, int version, string rootName)
        {
            // Options come only from the root object's type; a null root uses the defaults.
            var attribute = obj == null ? null : (CustomXmlSerializationOptionsAttribute)Attribute.GetCustomAttribute(obj.GetType(), typeof(CustomXmlSerializationOptionsAttribute));
            var serializer = new CustomXmlSerializer(attribute != null ? attribute.SerializationOptions : new SerializationOptions());
            XmlElement root = serializer.document.CreateElement(rootName);
            root.SetAttribute("version", version.ToString(CultureInfo.InvariantCulture));
            serializer.document.AppendChild(root);
            // TypeCache is appended before Object; TypeName adds entries to it while Write runs.
            if (serializer.options.UseTypeCache)
            {
                serializer.typeCache = serializer.document.CreateElement("TypeCache");
                root.AppendChild(serializer.typeCache);
            }

            root.AppendChild(serializer.Write("Object", obj));
            return serializer.document.OuterXml;
        }

        /// <summary>
        /// Gets the fields a type is written with, in a stable order.
        /// </summary>
        internal static IEnumerable<FieldInfo> GetFields(Type type)
        {
            var ignored = new HashSet<string>();
            // Walks up the base chain, stopping before object; each level adds its declared fields
            // sorted ordinally by name, so the order does not depend on reflection order.
            for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
            {
                foreach (PropertyInfo property in current.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (property.IsDefined(typeof(XmlIgnoreAttribute), true))
                    {
                        // An [XmlIgnore] auto-property is dropped through its backing field, named
                        // like <Count>k__BackingField for Count.
                        ignored.Add("<" + property.Name + ">k__BackingField");
                    }
                }

                foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).OrderBy(f => f.Name, StringComparer.Ordinal))
                {
                    // Skips fields marked [NonSerialized] or [XmlIgnore], backing fields of
                    // ignored properties, and delegate fields, which covers event fields.
                    if (!field.IsNotSerialized && !field.IsDefined(typeof(XmlIgnoreAttribute), true)
                        && !ignored.Contains(field.Name) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        yield return field;
                    }
                }

                // The marked level still writes its own fields; only the types above it are left
                // out.
                if (current.IsDefined(typeof(XmlIgnoreBaseTypeAttribute), false))
                {
                    yield break;
                }
            }
        }

        internal static string FieldKey(FieldInfo field)
        {
            // Example: field _x declared in Rule gives Rule:_x.
            return field.DeclaringType.Name + ":" + field.Name;
        }

        internal static bool IsText(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || typeof(Type).IsAssignableFrom(type);
        }

        private XmlElement Write(string name, object value)
        {
            XmlElement element = this.document.CreateElement(name);
            if (value == null)
            {
                element.SetAttribute("null", "1");
                return element;
            }

            Type type = value.GetType();
            // Written for every non-null value, since a field's declared type may be a base or
            // interface of the runtime type.
            element.SetAttribute("t", this.TypeName(type));
            if (IsText(type))
            {
                element.InnerText = ToText(value);
                return element;
            }

            // Only reference types are tracked, since value types are copied.
            if (!type.IsValueType && this.options.UseGraphSerialization)
            {
                int id;
                if (this.ids.TryGetValue(value, out id))
                {
                    // A reference element carries ref instead of a type; the reader takes the
                    // object from the earlier element.
                    element.RemoveAttribute("t");
                    element.SetAttribute("ref", id.ToString(CultureInfo.InvariantCulture));
                    return element;
                }

                // Object ids start at 1 and grow by one per tracked object.
                id = this.ids.Count + 1;
                // Registered before fields are written so a field leading back to this object
                // becomes a ref.
                this.ids.Add(value, id);
                element.SetAttribute("id", id.ToString(CultureInfo.InvariantCulture));
            }

            Array array = value as Array;
            if (array != null)
            {
                element.SetAttribute("length", array.Length.ToString(CultureInfo.InvariantCulture));
                foreach (object item in array)
                {
                    element.AppendChild(this.Write("i", item));
                }

                return element;
            }

            foreach (FieldInfo field in GetFields(type))
            {
                XmlElement child = this.Write("f", field.GetValue(value));
                child.SetAttribute("n", FieldKey(field));
                element.AppendChild(child);
            }

            return element;
        }

        private string TypeName(Type type)
        {
            if (!this.options.UseTypeCache)
            {
                return type.AssemblyQualifiedName;
            }

            int id;
            if (!this.typeIds.TryGetValue(type, out id))
            {
                // Type ids start at 0, unlike object ids, so the first type becomes #0.
                id = this.typeIds.Count;
                this.typeIds.Add(type, id);
                XmlElement entry = this.document.CreateElement("Type");
                entry.SetAttribute("id", "#" + id.ToString(CultureInfo.InvariantCulture));
                entry.SetAttribute("name", type.AssemblyQualifiedName);
                this.typeCache.AppendChild(entry);
            }

            return "#" + id.ToString(CultureInfo.InvariantCulture);
        }

        private static string ToText(object value)
        {
            Type type = value as Type;
            if (type != null)
            {
                return type.AssemblyQualifiedName;
            }

            if (value is DateTime)
            {
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }

            if (value is DateTimeOffset)
            {
                return ((DateTimeOffset)value).ToString("o", CultureInfo.InvariantCulture);
            }

            if (value is double)
            {
                // R writes enough digits for the value to parse back exactly.
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            }

            if (value is float)
            {
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            }

            IFormattable formattable = value as IFormattable;
            // Remaining values such as integers and decimal use the invariant culture, matching
            // the reader's invariant parse.
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            int IEqualityComparer<object>.GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
