/*
 * Holds an activity class's type name and assembly, plus its named activity properties.
 * SerailizeToXML writes a DLLTaskActivityDefinition root with FullyQualifiedType and Assembly
 * children, and DeSerailizeFromXML reads those same two paths back. Properties travels only
 * through the data contract: these two methods neither write nor read it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Activity definition of an activity class (an IActivity) named by its type and assembly.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DLLTaskActivityDefinition : ITaskActivityDefinition, IWFXMLSerializable
    {
        [DataMember]
        public string FullyQualifiedType { get; set; }

        [DataMember]
        public string Assembly { get; set; }

        [DataMember]
        public Dictionary<string, ActivityProperty> Properties { get; set; }

        public DLLTaskActivityDefinition()
        {
        }

        public DLLTaskActivityDefinition(string typeName, string assemblyName)
        {
            FullyQualifiedType = typeName;
            Assembly = assemblyName;
        }

        public virtual string SerailizeToXML()
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("DLLTaskActivityDefinition");
            doc.AppendChild(root);

            var child = doc.CreateElement("FullyQualifiedType");
            child.InnerText = FullyQualifiedType;
            root.AppendChild(child);

            child = doc.CreateElement("Assembly");
            child.InnerText = Assembly;
            root.AppendChild(child);
            // The document gets no XML declaration, so the text starts directly with the root
            // element.
            return doc.InnerXml;
        }

        public virtual void DeSerailizeFromXML(string xml)
        {
            // Null or empty XML leaves both values unchanged. A missing child element also keeps
            // that value as it was.
            if (string.IsNullOrEmpty(xml)) return;
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var node = doc.SelectSingleNode("/DLLTaskActivityDefinition/FullyQualifiedType");
            if (node != null) FullyQualifiedType = node.InnerText;
            node = doc.SelectSingleNode("/DLLTaskActivityDefinition/Assembly");
            if (node != null) Assembly = node.InnerText;
        }
    }
}
