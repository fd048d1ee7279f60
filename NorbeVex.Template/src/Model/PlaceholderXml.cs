using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Linq;
using NorbeVex.Rules.Execution;

namespace NorbeVex.Template.Model
{
    /// <summary>
    /// Facilitates the use of XPath with XML
    /// </summary>
    [DataContract, Serializable]
    public class PlaceholderXml
    {
        /// <summary>
        /// Backing field kept separate so the setter can rebuild the navigator.
        /// </summary>
        string _xml;
        /// <summary>
        /// Gets/Sets the XML string contents
        /// </summary>
        [DataMember]
        public string Xml
        {
            get
            {
                return _xml;
            }
            set
            {
                // Parsing happens on every set, including deserialization through DataMember, so
                // invalid XML throws from the setter.
                _xml = value;
                // Empty or null XML leaves no navigator, so Element returns an empty string.
                if (!string.IsNullOrEmpty(_xml))
                {
                    var xDoc = XDocument.Parse(_xml);
                    Navigator = xDoc.CreateNavigator();
                }
                else
                    Navigator = null;
            }
        }

        /// <summary>
        /// Private and not a data member, so it is rebuilt from Xml rather than serialized.
        /// </summary>
        XPathNavigator Navigator { get; set; }

        /// <summary>
        /// Starts with no navigator because an empty string is not parsed.
        /// </summary>
        public PlaceholderXml() : this(string.Empty) { }

        public PlaceholderXml(string xml)
        {
            Xml = xml;
        }

        /// <summary>
        /// Searches the Xml for the specific XPath Element
        /// </summary>
        /// <param name="xPath">XPath to evaluate</param>
        /// <returns>The value of the element</returns>
        public string Element(string xPath)
        {
            // With no XML or an empty path, the result is an empty string and never null.
            if (Navigator != null && !string.IsNullOrEmpty(xPath))
            {
                var result = Navigator.Evaluate(xPath);
                // Numeric or boolean XPath results are neither string nor node set and fall
                // through to an empty string.
                if (result != null && result is string)
                    return result.ToString();
                else if(result != null && result is XPathNodeIterator)
                {
                    // Only the first matching node's value is returned; for "//item" over three
                    // items, the first one's text.
                    foreach (object item in (result as XPathNodeIterator))
                        return ((XPathNavigator)item).Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Triggers the execution of a rule
        /// </summary>
        /// <param name="ruleSetCode">The rule id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>Rule execution result</returns>
        public string Rule(string ruleSetCode, string tenantId)
        {
            var sandbox = NorbeVex.Rules.Execution.Rules.GetSandbox(tenantId);
            // With no sandbox for the tenant, the rule is skipped and an empty string returned.
            return sandbox == null ? string.Empty : new XmlInputRule(sandbox, ruleSetCode, Xml, null, null).Execute();
        }
    }
}
