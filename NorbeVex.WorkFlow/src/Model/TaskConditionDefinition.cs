/*
 * Keeps five separate lists of task conditions, one per phase (start, expire, complete, skip,
 * override), and converts them to and from one XML document. Serialization wraps each condition's
 * own XML in an Item element tagged with its concrete type's full name and simple assembly name.
 * Deserialization reads those two attributes back, recreates the condition through Activator, and
 * lets the condition load its own inner XML. Both directions use the same section names, so these
 * must stay in step.
 */
using System;
using NorbeVex.Library;
using System.Collections;
using NorbeVex.Model;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Task condition definition
    /// </summary>
    [Serializable]
    [DataContract]
    public class TaskConditionDefinition : ITaskConditionDefinition, IWFXMLSerializable
    {
        /// <summary>
        /// Gets or sets StartConditions
        /// </summary>
        [DataMember]
        public List<ITaskCondition> StartConditions { get; set; }

        /// <summary>
        /// Gets or sets ExpireConditions
        /// </summary>
        [DataMember]
        public List<ITaskCondition> ExpireConditions { get; set; }

        /// <summary>
        /// Gets or sets CompleteConditions
        /// </summary>
        [DataMember]
        public List<ITaskCondition> CompleteConditions { get; set; }

        /// <summary>
        /// Gets or sets SkipConditions
        /// </summary>
        [DataMember]
        public List<ITaskCondition> SkipConditions { get; set; }

        /// <summary>
        /// Gets or sets OverrideConditions
        /// </summary>
        [DataMember]
        public List<ITaskCondition> OverrideConditions { get; set; }

        /// <summary>
        /// Initialize a new instance of TaskConditions class
        /// </summary>
        public TaskConditionDefinition()
        {
            // Every list starts empty and not null, because DeserializeTaskConditions clears and
            // adds to the existing lists instead of assigning new ones.
            StartConditions = new List<ITaskCondition>();
            ExpireConditions = new List<ITaskCondition>();
            CompleteConditions = new List<ITaskCondition>();
            SkipConditions = new List<ITaskCondition>();
            OverrideConditions = new List<ITaskCondition>();
        }

        /// <summary>
        /// Serialize workflow details to XML
        /// </summary>
        /// <returns>Task condition details in XML format</returns>
        public string SerailizeToXML()
        {
            var doc = new XmlDocument();
            var rootElem = doc.CreateElement("TaskConditionDefinition");
            doc.AppendChild(rootElem);

            // Each phase gets its own wrapper element, written even when the list is empty or
            // null, so the output always has these five children in this order.
            SerializeTaskConditions(doc, rootElem, StartConditions, "StartConditions");
            SerializeTaskConditions(doc, rootElem, ExpireConditions, "ExpireConditions");
            SerializeTaskConditions(doc, rootElem, CompleteConditions, "CompleteConditions");
            SerializeTaskConditions(doc, rootElem, SkipConditions, "SkipConditions");
            SerializeTaskConditions(doc, rootElem, OverrideConditions, "OverrideConditions");


            return doc.InnerXml;
        }

        /// <summary>
        /// Serialize task conditions
        /// </summary>
        private static void SerializeTaskConditions(XmlDocument doc, XmlElement rootElem, IEnumerable<ITaskCondition> conds, string elementName)
        {
            XmlElement node = doc.CreateElement(elementName);
            rootElem.AppendChild(node);
            if (conds != null)
            {
                foreach (ITaskCondition condition in conds)
                {
                    XmlElement condNode = doc.CreateElement("Item");
                    // Only the assembly's simple name is stored, with no version, and
                    // Activator.CreateInstance later resolves the type from exactly this pair of
                    // attributes.
                    condNode.SetAttribute("TypeName", condition.GetType().FullName);
                    condNode.SetAttribute("AssemblyName", condition.GetType().Assembly.GetName().Name);
                    // The condition's own XML becomes the Item's content, so an item for a
                    // TaskExpressionCondition holds a TaskExpressionCondition element with its
                    // ConditionExpression child.
                    condNode.InnerXml = condition.SerailizeToXML();
                    node.AppendChild(condNode);
                }
            }
        }

        /// <summary>
        /// De serialize XML to task condition object
        /// </summary>
        /// <param name="xml">XML string</param>
        public void DeSerailizeFromXML(string xml)
        {
            // Null or empty input leaves all five lists as they are.
            if (string.IsNullOrEmpty(xml)) return;

            var doc = new XmlDocument();
            doc.LoadXml(xml);

            DeserializeTaskConditions(doc, StartConditions, "StartConditions");
            DeserializeTaskConditions(doc, ExpireConditions, "ExpireConditions");
            DeserializeTaskConditions(doc, CompleteConditions, "CompleteConditions");
            DeserializeTaskConditions(doc, SkipConditions, "SkipConditions");
            DeserializeTaskConditions(doc, OverrideConditions, "OverrideConditions");
        }

        /// <summary>
        /// De serialize XML node to dictionary
        /// </summary>
        /// <param name="doc">XML doc</param>
        /// <param name="conds">Task Conditions</param>
        /// <param name="elementName">Task condition ElementName</param>
        private static void DeserializeTaskConditions(XmlDocument doc, List<ITaskCondition> conds, string elementName)
        {
            XmlNodeList items = doc.SelectNodes("/TaskConditionDefinition/" + elementName + "/Item");
            // A phase with no Item elements is skipped, not cleared: if StartConditions already
            // holds two conditions and the XML has none for that phase, both stay.
            if (items != null && items.Count > 0)
            {
                conds.Clear();
                foreach (XmlElement node in items)
                {
                    // The named type needs a public parameterless constructor, and this call
                    // throws if the assembly or type cannot be loaded.
                    var instance = Activator.CreateInstance(((XmlElement)node).GetAttribute("AssemblyName"),
                                                  node.GetAttribute("TypeName"));
                    // Types that do not implement ITaskCondition are dropped without error.
                    var cond = instance == null ? null : instance.Unwrap() as ITaskCondition;
                    if (cond != null)
                    {
                        // The condition is added before it loads its own XML, so an exception from
                        // DeSerailizeFromXML leaves it in the list.
                        conds.Add(cond);
                        cond.DeSerailizeFromXML(node.InnerXml);
                    }
                }
            }
        }
    }
}
