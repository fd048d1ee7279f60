using System;
using System.Globalization;
using System.Xml;

namespace NorbeVex.Configuration.Helper
{
    /// <summary>
    /// Optional attributes of the configuration XML: left out when empty, read back as null or as
    /// the type's default text.
    /// </summary>
    public static class XmlElementExtensions
    {
        /// <summary>
        /// Gets the attribute's value, or null when the element has no such attribute.
        /// </summary>
        public static string GetOptionalAttribute(this XmlElement element, string name)
        {
            return element.HasAttribute(name) ? element.GetAttribute(name) : null;
        }

        /// <summary>
        /// Gets the attribute's value, or the default value of the given type as invariant text
        /// when the attribute is missing or empty, so that it can be parsed.
        /// </summary>
        public static string GetOptionalAttribute(this XmlElement element, string name, Type type)
        {
            string value = element.GetAttribute(name);
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
            return Convert.ToString(Activator.CreateInstance(type), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Sets the attribute when the value is not empty; an empty value is left out.
        /// </summary>
        public static void SetOptionalAttribute(this XmlElement element, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                element.SetAttribute(name, value);
            }
        }
    }
}
