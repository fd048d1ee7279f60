/*
 * Holds an actor definition made of a list of inputs, an SPDefinition and a runtime flag, and
 * converts it to and from XML by hand. SerailizeToXML builds a DynamicTaskActorDefinition root
 * with Inputs, IsRuntimeCalculated and spDefinition children, nesting the SPDefinition's own XML.
 * DeSerailizeFromXML reads those same paths back into an existing instance. An enclosing
 * definition that stores it by type name, as ManualTaskDefinition does, creates the instance first
 * and then loads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using System.Security.Principal;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    public class DynamicTaskActorDefinition : ITaskActorDefinition, IWFXMLSerializable
    {
        [DataMember]
        public List<object> Inputs { get; set; }

        [DataMember]
        public SPDefinition spDefinition { get; set; }

        [DataMember]
        public bool IsRuntimeCalculated { get; set; }

        #region Constructors
        public DynamicTaskActorDefinition()
        {
            // All three members start filled, so the loader can append to Inputs and leave the
            // default SPDefinition in place.
            Inputs = new List<object>();
            spDefinition = new SPDefinition();
            IsRuntimeCalculated = false;
        }
        #endregion

        public string SerailizeToXML()
        {
            XmlDocument xdoc = new XmlDocument();
            XmlElement tadefEle = xdoc.CreateElement("DynamicTaskActorDefinition");
            xdoc.AppendChild(tadefEle);

            XmlElement ele;

            ele = xdoc.CreateElement("Inputs");
            if (this.Inputs != null && this.Inputs.Count > 0)
            {
                // Each input is written through its ToString, in an Input element of its own so a
                // comma stays inside it. After a load the inputs come back as strings, not their
                // original types.
                this.Inputs.ForEach(input => ele.AppendChild(xdoc.CreateElement("Input")).InnerText = Convert.ToString(input));
            }
            tadefEle.AppendChild(ele);

            ele = xdoc.CreateElement("IsRuntimeCalculated");
            ele.InnerText = this.IsRuntimeCalculated.ToString();
            tadefEle.AppendChild(ele);

            ele = xdoc.CreateElement("spDefinition");
            if (spDefinition != null)
            {
                // The nested XML keeps its own root element, and the loader hands this element's
                // InnerXml straight back to SPDefinition.
                ele.InnerXml = spDefinition.SerailizeToXML();
            }
            tadefEle.AppendChild(ele);


            // The document has no XML declaration, so this string can be set as the inner XML of
            // an element in an enclosing document.
            return xdoc.InnerXml;
        }

        /// <summary>
        /// Loads into the current instance: inputs are appended to what the list already holds, so
        /// a fresh instance gets exactly the stored values. The Inputs and IsRuntimeCalculated
        /// elements must exist, as their lookups are used without a null check.
        /// </summary>
        public void DeSerailizeFromXML(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNode node = doc.SelectSingleNode("/DynamicTaskActorDefinition/Inputs");
            if (node.SelectNodes("Input").Count > 0)
            {
                this.Inputs.AddRange(node.SelectNodes("Input").Cast<XmlNode>().Select(input => input.InnerText));
            }
            // Definitions stored before inputs had elements of their own hold them comma-joined.
            else if (!string.IsNullOrEmpty(node.InnerText))
            {
                // For example "a,b" gives two inputs and "a,,b" gives three, the middle one empty.
                this.Inputs.AddRange(node.InnerText.Split(',').ToList());
            }
            node = doc.SelectSingleNode("/DynamicTaskActorDefinition/IsRuntimeCalculated");
            // Reads back the True or False text written by bool.ToString; bool.Parse ignores case.
            this.IsRuntimeCalculated = bool.Parse(node.InnerText);


            node = doc.SelectSingleNode("/DynamicTaskActorDefinition/spDefinition");
            // An empty element, written when spDefinition was null, leaves the constructor's
            // default SPDefinition in place.
            if (!string.IsNullOrEmpty(node.InnerXml))
            {
                spDefinition = new SPDefinition();
                spDefinition.DeSerailizeFromXML(node.InnerXml);
            }
        }


    }
}
