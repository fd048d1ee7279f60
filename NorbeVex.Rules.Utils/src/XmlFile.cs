/*
 * Reads an XML file into memory and exposes its elements through XmlData, which gives an element's
 * name, text, attributes, a child found by path, and its element children. XmlFile.Load must
 * succeed before Document is read, and each read of Document wraps the root element in a new
 * XmlData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace NorbeVex.Rules.Utils
{
    public class XmlData : IHierarchicalData
    {
        private XmlElement node;

        public XmlData(XmlElement node)
        {
            this.node = node;
        }

        public string Name
        {
            get { return node.Name; }
        }

        public string InnerText
        {
            get { return node.InnerText; }
        }

        public string this[string attributeKey]
        {
            get
            {
                try
                {
                    // A missing attribute returns an empty string, and so does any exception, so
                    // callers cannot tell an absent attribute from an empty one.
                    if (node.HasAttribute(attributeKey))
                    {
                        return node.Attributes[attributeKey].Value;
                    }
                    return string.Empty;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public IHierarchicalData getChild(string key)
        {
            // key is an XPath step relative to this element, e.g. "rule" finds the first child
            // element named rule; a non-element match such as "@id" yields null.
            var selected = node.SelectSingleNode("./" + key);
            if (selected is XmlElement)
            {
                return new XmlData((XmlElement)selected);
            }

            return null;
        }

        #region IEnumerable<IHierarchicalData> Members

        public IEnumerator<IHierarchicalData> GetEnumerator()
        {
            // Each call builds a fresh snapshot holding only element children, skipping text,
            // comments and other node kinds.
            var list = new XmlDataList();

            foreach (var child in node.ChildNodes)
            {
                if (child is XmlElement)
                {
                    list.Add((XmlElement)child);
                }
            }

            return list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }

    public class XmlDataList : List<XmlData>
    {
        public void Add(XmlElement item)
        {
            // Resolves to List.Add(XmlData), not back to this overload.
            this.Add(new XmlData(item));
        }
    }

    public class XmlFile : IHierarchicalDataFile
    {
        XmlDocument Doc = new XmlDocument();

        public bool Load(string xmlFile)
        {
            if (!File.Exists(xmlFile))
            {
                // A missing file returns false, but malformed XML makes Doc.Load throw.
                return false;
            }
            Doc.Load(xmlFile);
            return true;
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        public IHierarchicalData Document
        {
            get
            {
                // Before a successful Load, DocumentElement is null, and Name, InnerText and
                // enumeration then throw NullReferenceException.
                return new XmlData(Doc.DocumentElement);
            }
        }
    }
}
