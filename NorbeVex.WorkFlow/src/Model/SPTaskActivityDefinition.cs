using System.Xml;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Class represents the Prepare task activity
    /// </summary>
    [Serializable]
    [DataContract]
    public class SPTaskActivityDefinition : ITaskActivityDefinition, IWFXMLSerializable
    {
        /// <summary>
        /// Gets or sets procedure definition details
        /// </summary>
        [DataMember]
        public SPDefinition SpDefinition { get; set; }

        /// <summary>
        /// Gets or sets Type details
        /// </summary>
        [DataMember]
        public string FullyQualifiedType { get; set; }

        /// <summary>
        /// Gets or sets assembly details
        /// </summary>
        [DataMember]
        public string Assembly { get; set; }

        /// <summary>
        /// Gets or sets Properties
        /// </summary>
        [DataMember]
        public Dictionary<string, ActivityProperty> Properties { get; set; }


        /// <summary>
        /// Initializes a new instance of SPTaskActivityDefinition class
        /// </summary>
        public SPTaskActivityDefinition()
        {
            // The parameterless constructor defaults to SpActivity, using its full type name and
            // the full assembly display name.
            FullyQualifiedType = typeof(SpActivity).FullName;
            Assembly = typeof(SpActivity).Assembly.ToString();
        }

        /// <summary>
        /// Initializes a new instance of SPTaskActivityDefinition class
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="assemblyName"></param>
        public SPTaskActivityDefinition(string typeName, string assemblyName)
        {
            FullyQualifiedType = typeName;
            Assembly = assemblyName;
        }

        /// <summary>
        /// Serialize procedure definition to XML
        /// </summary>
        /// <returns></returns>
        public string SerailizeToXML()
        {
            // Produces <SPTaskActivityDefinition> with FullyQualifiedType, Assembly and
            // SpDefinition children; DeSerailizeFromXML reads back these same paths.
            var doc = new XmlDocument();
            var root = doc.CreateElement("SPTaskActivityDefinition");
            doc.AppendChild(root);

            var child = doc.CreateElement("FullyQualifiedType");
            child.InnerText = FullyQualifiedType;
            root.AppendChild(child);

            child = doc.CreateElement("Assembly");
            child.InnerText = Assembly;
            root.AppendChild(child);

            // SpDefinition must be set before this call, or it throws NullReferenceException; its
            // XML is nested as raw inner XML, not escaped text.
            var spDefinitionElement = doc.CreateElement("SpDefinition");
            spDefinitionElement.InnerXml = SpDefinition.SerailizeToXML();
            root.AppendChild(spDefinitionElement);

            return doc.InnerXml;
        }

        /// <summary>
        /// De serialize XML to procedure definition object
        /// </summary>
        /// <param name="xml"></param>
        public void DeSerailizeFromXML(string xml)
        {
            // A null or empty string leaves every property unchanged.
            if (string.IsNullOrEmpty(xml)) return;
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            // Each SelectSingleNode result is used without a null check, so XML missing any of the
            // three elements throws NullReferenceException.
            var xelement = doc.SelectSingleNode("/SPTaskActivityDefinition/FullyQualifiedType");
            FullyQualifiedType = xelement.InnerText;

            xelement = doc.SelectSingleNode("/SPTaskActivityDefinition/Assembly");
            Assembly = xelement.InnerText;

            xelement = doc.SelectSingleNode("/SPTaskActivityDefinition/SpDefinition");
            // Replaces any existing SpDefinition with a fresh one before loading it.
            SpDefinition = new SPDefinition();
            SpDefinition.DeSerailizeFromXML(xelement.InnerXml);
        }
    }
}
