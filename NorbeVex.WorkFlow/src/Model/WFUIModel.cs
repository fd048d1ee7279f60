/*
 * Stores the position and size of one element on a workflow design surface, identified by Id. It
 * converts to and from an XML fragment rooted at WFUIModel, with one child per property.
 * WFUIModelDictionary concatenates these fragments and rebuilds each entry from them.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;

namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class WFUIModel : IWFXMLSerializable
    {
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Offsets and sizes are plain ints with no range check in either direction of
        /// serialization.
        /// </summary>
        [DataMember]
        public int OffsetTop { get; set; }

        [DataMember]
        public int OffsetLeft { get; set; }

        [DataMember]
        public int Height { get; set; }

        [DataMember]
        public int Width { get; set; }

        #region IWFXMLSerializable Members

        public string SerailizeToXML()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement node = xmlDoc.CreateElement("WFUIModel");
            xmlDoc.AppendChild(node);

            XmlElement ele = xmlDoc.CreateElement("Id");
            ele.InnerText = this.Id;
            node.AppendChild(ele);

            ele = xmlDoc.CreateElement("OffsetTop");
            // Numbers are written with int.ToString, e.g. OffsetTop 40 and Width 120 give
            // <OffsetTop>40</OffsetTop> and <Width>120</Width>.
            ele.InnerText = OffsetTop.ToString();
            node.AppendChild(ele);

            ele = xmlDoc.CreateElement("OffsetLeft");
            ele.InnerText = OffsetLeft.ToString();
            node.AppendChild(ele);

            ele = xmlDoc.CreateElement("Height");
            ele.InnerText = Height.ToString();
            node.AppendChild(ele);

            ele = xmlDoc.CreateElement("Width");
            ele.InnerText = Width.ToString();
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

            XmlNode ele = xmlDoc.SelectSingleNode("/WFUIModel/Id");
            this.Id = ele.InnerText;

            ele = xmlDoc.SelectSingleNode("/WFUIModel/OffsetTop");
            // Each element must be present and hold an integer. Convert.ToInt32 throws
            // FormatException on empty or non-numeric text such as '40px'.
            this.OffsetTop = Convert.ToInt32(ele.InnerText);

            ele = xmlDoc.SelectSingleNode("/WFUIModel/OffsetLeft");
            this.OffsetLeft = Convert.ToInt32(ele.InnerText);

            ele = xmlDoc.SelectSingleNode("/WFUIModel/Height");
            this.Height = Convert.ToInt32(ele.InnerText);

            ele = xmlDoc.SelectSingleNode("/WFUIModel/Width");
            this.Width = Convert.ToInt32(ele.InnerText);
        }

        #endregion
    }

}
