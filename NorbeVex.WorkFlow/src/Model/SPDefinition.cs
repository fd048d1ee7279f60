/*
 * Describes a stored procedure call: which connection to use, the procedure name, how it is
 * executed, and an ordered list of parameter mappings. Besides the data contract form, it
 * round-trips through a hand-built XML document with fixed element paths under an SPDefinition
 * root. Each mapping is written as its own nested SpInputMapping fragment wrapped in an Item
 * element and is read back from there.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace NorbeVex.WorkFlow.Model
{    
    [Serializable]
    [DataContract]
    public class SPDefinition : IWFXMLSerializable
    {
        [DataMember]
        public string ConnectionStringName { get; set; }

        [DataMember]
        public string SPName { get; set; }

        [DataMember]
        public string ConnectionString { get; set; }

        [DataMember]
        public ExecuteType ExecutionType { get; set; }

        /// <summary>
        /// The constructor creates this list empty, so SerailizeToXML can enumerate it even when
        /// nothing was added. List order is the order written to and read from XML.
        /// </summary>
        [DataMember]
        public List<SpInputMapping> InputMappings { get; set; }


        public SPDefinition()
        {
            this.InputMappings = new List<SpInputMapping>();
        }

        #region IWFXMLSerializable Members

        public string SerailizeToXML()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement node = xmlDoc.CreateElement("SPDefinition");
            xmlDoc.AppendChild(node);

            XmlElement ele = xmlDoc.CreateElement("ConnectionString");
            ele.InnerText = this.ConnectionString;
            node.AppendChild(ele);

            ele = xmlDoc.CreateElement("ConnectionStringName");
            ele.InnerText = this.ConnectionStringName;
            node.AppendChild(ele);

            ele = xmlDoc.CreateElement("SPName");
            ele.InnerText = this.SPName;
            node.AppendChild(ele);

            ele = xmlDoc.CreateElement("ExecutionType");
            // Written as the enum member name, which Enum.Parse reads back on deserialization.
            ele.InnerText = this.ExecutionType.ToString();
            node.AppendChild(ele);

            ele = xmlDoc.CreateElement("InputMappings");
            node.AppendChild(ele);

            foreach (SpInputMapping item in InputMappings)
            {
                // Each Item holds the child's whole document text, e.g.
                // <Item><SpInputMapping><ParameterName>@id</ParameterName><Direction>Input</Direction></SpInputMapping></Item>.
                // The reader can therefore take each Item's InnerXml and pass it straight to
                // SpInputMapping.
                XmlElement ipNode = xmlDoc.CreateElement("Item");
                ipNode.InnerXml = item.SerailizeToXML();
                ele.AppendChild(ipNode);
            }

            return xmlDoc.InnerXml;
        }

        public void DeSerailizeFromXML(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            XmlNode ele = xmlDoc.SelectSingleNode("/SPDefinition/ConnectionString");
            this.ConnectionString = ele.InnerText;

            ele = xmlDoc.SelectSingleNode("/SPDefinition/ConnectionStringName");
            this.ConnectionStringName = ele.InnerText;

            ele = xmlDoc.SelectSingleNode("/SPDefinition/SPName");
            this.SPName = ele.InnerText;

            ele = xmlDoc.SelectSingleNode("/SPDefinition/ExecutionType");
            // Enum.Parse is case-sensitive here and throws if the text is not an ExecuteType name
            // or number.
            this.ExecutionType = (ExecuteType)Enum.Parse(typeof(ExecuteType), ele.InnerText);

            XmlNodeList nodeList = xmlDoc.SelectNodes("/SPDefinition/InputMappings/Item");
            // Existing mappings are replaced only when the document has at least one Item; with
            // none, the current list is left as it is. Each mapping is added before it is filled,
            // so a failure while reading one leaves it partly set in the list.
            if (nodeList != null && nodeList.Count > 0)
            {
                this.InputMappings.Clear();
                foreach (XmlElement node in nodeList)
                {
                    SpInputMapping mapping = new SpInputMapping();
                    this.InputMappings.Add(mapping);
                    mapping.DeSerailizeFromXML(node.InnerXml);
                }
            }
        }

        #endregion
    }
}
