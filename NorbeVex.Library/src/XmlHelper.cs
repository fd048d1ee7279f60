/*
 * Flattens an XML document into a dictionary of names and typed values, and provides string
 * helpers that strip namespaces or tab and newline characters and that evaluate XPath.
 * GetVariableAndValuesFromXml hands the root to GetVariablesFromNode, which recurses to choose
 * which elements become entries. For each chosen element, AddVariable picks the key (a var
 * element's name attribute, otherwise the element name), adds a numeric suffix through
 * GetUniqueNodeName if the key is already taken, and stores the value from GetTypedValue.
 * StripNamespaces applies RemoveNewLineTabChars and then RemoveAllNamespaces. The only shared
 * state is the static regex, which is used only for replacements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace NorbeVex.Library
{
    public static class XmlHelper
    {
        #region Private Members

        /// <summary>
        /// Matches runs of tab, line feed and carriage return characters; spaces are not matched.
        /// </summary>
        private static Regex regex = new Regex(@"[\t\n\r]+");
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the variable and value collection from the given value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Variable name and value collection.</returns>
        public static Dictionary<string, object> GetVariableAndValuesFromXml(string value)
        {
            // Returns null for null or empty input; malformed XML makes LoadXml throw an
            // XmlException.
            if (string.IsNullOrEmpty(value))
                return null;

            Dictionary<string, object> variables = new Dictionary<string, object>();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(value);

            // Example: <r><a type="int">5</a><var name="b"><v type="bool">true</v></var></r>
            // yields {a: 5, b: true}, because a is reached through recursion and var b is added
            // with the value of its first child.
            GetVariablesFromNode(variables, doc.DocumentElement);

            return variables;
        }

        /// <summary>
        /// Gets all variable names and values from the node.
        /// </summary>
        /// <param name="variables">The variables.</param>
        /// <param name="root">The root.</param>
        private static void GetVariablesFromNode(Dictionary<string, object> variables, XmlNode root)
        {
            // A non-var element with children is not stored itself; the method descends into its
            // child elements instead.
            if ((root.Name != "var") && root.HasChildNodes)
            {
                foreach (XmlNode node in root.ChildNodes)
                {
                    // Each text child adds the parent element again, so mixed content such as
                    // <p>a<b/>c</p> stores "p" (value "ac"), "b" (value "") and "p1".
                    if (node.NodeType == XmlNodeType.Element)
                        GetVariablesFromNode(variables, node);
                    else if (node.NodeType == XmlNodeType.Text)
                        AddVariable(variables, root);
                }
            }
            else if (root.Name == "var" && root.FirstChild != null && root.FirstChild.Name == "array"
                && root.FirstChild.FirstChild != null && root.FirstChild.FirstChild.ChildNodes != null)
            {
                // Array form: each child of the array element's first child becomes its own entry,
                // and a child that is a named var element uses its name attribute as the key.
                foreach (XmlElement node in root.FirstChild.FirstChild.ChildNodes)
                {
                    AddVariable(variables, node);
                }
            }
            else
            {
                // Reached for childless elements, which store their (possibly empty) text, and for
                // var elements without an array, which AddVariable unwraps.
                AddVariable(variables, root);
            }
        }

        /// <summary>
        /// Adds the variable.
        /// </summary>
        /// <param name="variables">The variables.</param>
        /// <param name="root">The root.</param>
        private static void AddVariable(Dictionary<string, object> variables, XmlNode root)
        {
            string nodeName = root.Name;
            // for new format
            XmlElement nodeElement = root as XmlElement;
            // A var element with a non-empty name attribute is keyed by that attribute, and its
            // value comes from its first child element.
            if (nodeElement != null && nodeName == "var" && nodeElement.HasAttribute("name")
                && !string.IsNullOrEmpty(nodeElement.GetAttribute("name")))
            {
                nodeName = nodeElement.GetAttribute("name");
                if (nodeElement.FirstChild != null)
                {
                    // If the first child is a text node, the cast yields null, and GetTypedValue
                    // then stores null as the value.
                    nodeElement = nodeElement.FirstChild as XmlElement;
                }
            }

            if (variables.ContainsKey(nodeName))
            {
                int cnt = 1;
                // Example: with "x" and "x1" already present, a new "x" tries "x1", then "x2", and
                // is stored as "x2".
                nodeName = GetUniqueNodeName(nodeName, variables, ref cnt);
            }

            variables.Add(nodeName, GetTypedValue(nodeElement));
        }

        /// <summary>
        /// Gets the name of the unique node.
        /// </summary>
        /// <param name="nodeName">Name of the node.</param>
        /// <param name="variables">The variables.</param>
        /// <param name="cnt">The counter.</param>
        /// <returns>Unique node name</returns>
        private static string GetUniqueNodeName(string nodeName, Dictionary<string, object> variables, ref int cnt)
        {
            // Invariant culture keeps the suffix as plain digits whatever the thread culture is.
            string uid = nodeName + cnt.ToString(CultureInfo.InvariantCulture);
            if (variables.ContainsKey(uid))
            {
                cnt++;
                uid = GetUniqueNodeName(nodeName, variables, ref cnt);
            }

            return uid;
        }

        /// <summary>
        /// Gets the typed value.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <returns>Typed value</returns>
        private static object GetTypedValue(XmlElement root)
        {
            if (root == null)
                return null;

            // InnerText joins the text of all descendants, so nested markup is flattened into a
            // single string.
            string value = root.InnerText;
            if (root.HasAttribute("type") && !string.IsNullOrEmpty(root.GetAttribute("type")))
            {
                // Lower-casing makes the type name case-insensitive, so "Int32" and "int32" are
                // handled the same way.
                switch (root.GetAttribute("type").ToLowerInvariant())
                {
                    case "int":
                    case "int16":
                    case "int32":
                        // int16 is parsed as Int32; text that is not a number throws a
                        // FormatException, and values out of range throw an OverflowException.
                        return string.IsNullOrEmpty(value) ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    case "int64":
                        // The conditional expression has type long, so an empty value is stored as
                        // a boxed long 0 rather than an int.
                        return string.IsNullOrEmpty(value) ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    case "datetime":
                    case "date":
                        // Empty text becomes DateTime.MinValue; other text is parsed with
                        // invariant-culture rules.
                        return string.IsNullOrEmpty(value) ? DateTime.MinValue : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                    case "decimal":
                        // As with int64, the empty case is stored as a boxed decimal 0.
                        return string.IsNullOrEmpty(value) ? 0 : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                    case "float":
                    case "double":
                        // Both float and double are parsed as double, and the empty case is a
                        // boxed double 0.
                        return string.IsNullOrEmpty(value) ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    case "bool":
                    case "boolean":
                        // Convert.ToBoolean accepts "true" or "false" in any letter case; text
                        // such as "1" throws a FormatException.
                        return (!string.IsNullOrEmpty(value)) ? Convert.ToBoolean(value, CultureInfo.InvariantCulture) : false;
                    case "lov":
                        if (!string.IsNullOrEmpty(value))
                        {
                            return ",";
                        }
                        return ",";
                    case "string":
                    default:
                        // Unknown type names fall back to the raw text, just like "string".
                        return value;
                }
            }

            // Without a type attribute, the value is always the untyped InnerText.
            return value;
        }

        /// <summary>
        /// Strips the namespaces.
        /// </summary>
        /// <param name="outputXml">The output XML.</param>
        /// <returns>Stripped xml</returns>
        public static string StripNamespaces(string outputXml)
        {
            if (string.IsNullOrEmpty(outputXml))
            {
                return String.Empty;
            }
            // Characters are removed inside text content too, e.g. "a\tb" becomes "ab", and this
            // happens before parsing.
            outputXml = RemoveNewLineTabChars(outputXml);

            var outputDocument = XElement.Parse(outputXml);
            var newElement = RemoveAllNamespaces(outputDocument);
            // DisableFormatting writes the rebuilt element on one line, without indentation.
            outputXml = newElement.ToString(SaveOptions.DisableFormatting);
            return outputXml;
        }
        /// <summary>
        /// removes the tab chars and return carriages
        /// </summary>
        /// <param name="outputXml"></param>
        /// <returns></returns>
        public static string RemoveNewLineTabChars(string outputXml)
        {
            return regex.Replace(outputXml, string.Empty);
        }


        /// <summary>
        /// Removes the namespace
        /// </summary>
        /// <param name="element">The XML element</param>
        /// <returns>XML with remove namespace</returns>
        public static XElement RemoveAllNamespaces(XElement element)
        {
            Guard.Null("element", element, false);
            // Rebuilds each element under its local name only, recursing into child elements and
            // passing other nodes through, and drops namespace-declaration attributes; e.g. <x:a
            // xmlns:x="urn:n"><x:b/></x:a> becomes <a><b/></a>.
            return new XElement(element.Name.LocalName,
                //shouldnt add namespace (i.e must remove empty namespace)
                (from node in element.Nodes() select node is XElement ? RemoveAllNamespaces(node as XElement) : node),
                 (element.HasAttributes ? from a in element.Attributes()
                                          where !a.IsNamespaceDeclaration
                                          select a : null)
            );
        }

        /// <summary>
        /// it evaluates the xpath result, from XML input.
        /// </summary>
        /// <param name="xpath">The xpath</param>
        /// <param name="xmlString">The XML string</param>
        /// <returns></returns>
        public static string EvaluateXPath(string xpath, string xmlString)
        {
            // Evaluate returns a string, a double, a bool or a node-set iterator, depending on the
            // expression.
            object xpathResult = System.Xml.XPath.Extensions.CreateNavigator(XDocument.Parse(xmlString)).Evaluate(xpath);
            if (xpathResult != null && xpathResult is string)
                return xpathResult.ToString();
            else if (xpathResult != null && xpathResult is XPathNodeIterator)
            {
                // Only the first node is used, and its string value is returned; any further
                // matches are ignored.
                foreach (XPathNavigator item in xpathResult as XPathNodeIterator)
                {
                    return item.Value;
                }
            }
            // Reached for empty node sets and for numeric or boolean results; for example,
            // "count(//a)" returns an empty string.
            return string.Empty;
        }

        #endregion
    }
}
