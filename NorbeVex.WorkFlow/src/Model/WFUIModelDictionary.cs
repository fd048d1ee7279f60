/*
 * Keeps UI layout entries by string key and writes them under one WFUIModelDictionary root holding
 * each value's WFUIModel fragment. The keys themselves are not written; reading rebuilds each
 * entry and keys it by the model's Id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Text;



namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [CollectionDataContract]
    public class WFUIModelDictionary : Dictionary<string, WFUIModel>, IWFXMLSerializable
    {
        public WFUIModelDictionary()
        {
        }

        /// <summary>
        /// This serialization constructor lets binary deserialization restore the base Dictionary's
        /// contents.
        /// </summary>
        public WFUIModelDictionary(SerializationInfo information, StreamingContext context)
            : base(information, context)
        {
        }

        #region IWFXMLSerializable Members

        public string SerailizeToXML()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement node = xmlDoc.CreateElement("WFUIModelDictionary");
            xmlDoc.AppendChild(node);

            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, WFUIModel> item in this)
            {
                sb.Append(item.Value.SerailizeToXML());
            }

            // Assigning the concatenated fragments as InnerXml parses them into child elements;
            // with no entries the root stays empty.
            node.InnerXml = sb.ToString();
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

            XmlNodeList eleList = xmlDoc.SelectNodes("/WFUIModelDictionary/WFUIModel");

            foreach (XmlNode node in eleList)
            {
                WFUIModel uiModel = new WFUIModel();
                uiModel.DeSerailizeFromXML(node.OuterXml);
                // The key comes from the model's Id, so an entry stored under 'a' whose Id is 'b'
                // comes back under 'b'. The dictionary is not cleared first, so an Id already
                // present, or repeated in the XML, makes Add throw ArgumentException.
                this.Add(uiModel.Id, uiModel);
            }
        }

        #endregion
    }
}
