/*
 * Pairs a stored procedure parameter name with its ADO.NET direction. It converts the pair to and
 * from an XML fragment rooted at SpInputMapping, the form SPDefinition nests inside its Item
 * elements.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using System.Xml;

namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class SpInputMapping : IWFXMLSerializable
    {
        [DataMember]
        public string ParameterName { get; set; }

        /// <summary>
        /// A default-constructed instance has Direction 0, which is not a named ParameterDirection
        /// member. It serializes as '0', and Enum.Parse reads that back unchanged.
        /// </summary>
        [DataMember]
        public ParameterDirection Direction { get; set; }

        public SpInputMapping()
        {
        }

        public SpInputMapping(string parameterName,ParameterDirection direction)
        {
            this.ParameterName = parameterName;
            this.Direction = direction;
        }

        #region IWFXMLSerializable Members

        public string SerailizeToXML()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement node = xmlDoc.CreateElement("SpInputMapping");
            xmlDoc.AppendChild(node);

            XmlElement ele = xmlDoc.CreateElement("ParameterName");
            ele.InnerText = ParameterName;
            node.AppendChild(ele);

            ele = xmlDoc.CreateElement("Direction");
            ele.InnerText = Direction.ToString();
            node.AppendChild(ele);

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

            XmlNode ele = xmlDoc.SelectSingleNode("/SpInputMapping/ParameterName");
            this.ParameterName = ele.InnerText;

            ele = xmlDoc.SelectSingleNode("/SpInputMapping/Direction");
            // Named values such as 'InputOutput' parse back to their member; unknown text throws.
            this.Direction = (ParameterDirection)Enum.Parse(typeof(ParameterDirection), ele.InnerText);
        }

        #endregion
    }

}
