/*
 * Describes task actors as lists of roles, role names and user names plus a runtime flag, and
 * converts them to and from XML. Each list is written as one comma-joined text element under a
 * RoleBasedTaskActorDefinition root; loading splits those texts on commas and appends the parts to
 * the existing lists. A value that itself contains a comma therefore comes back as two entries. An
 * empty or null list writes an empty element, which loading skips.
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
    [Serializable]
    [DataContract]
    public class RoleBasedTaskActorDefinition : ITaskActorDefinition, IWFXMLSerializable
    {
        [DataMember]
        public List<string> Roles { get; set; }

        [DataMember]
        public List<string> RoleNames { get; set; }

        [DataMember]
        public List<string> UserNames { get; set; }

        [DataMember]
        public bool IsRuntimeCalculated { get; set; }

        public RoleBasedTaskActorDefinition()
        {
            // The lists start empty, not null, because the loader calls AddRange on them directly.
            Roles = new List<string>();
            RoleNames = new List<string>();
            UserNames = new List<string>();
            IsRuntimeCalculated = false;
        }

        public string SerailizeToXML()
        {
            XmlDocument xdoc = new XmlDocument();
            XmlElement tadefEle = xdoc.CreateElement("RoleBasedTaskActorDefinition");
            xdoc.AppendChild(tadefEle);

            XmlElement ele = xdoc.CreateElement("Roles");
            if (this.Roles != null && this.Roles.Count > 0)
            {
                // For example Roles ["Admin", "Clerk"] is written as "Admin,Clerk".
                ele.InnerText = string.Join(",", this.Roles);
            }
            tadefEle.AppendChild(ele);

            ele = xdoc.CreateElement("RoleNames");
            if (this.RoleNames != null && this.RoleNames.Count > 0)
            {
                ele.InnerText = string.Join(",", this.RoleNames);
            }
            tadefEle.AppendChild(ele);

            ele = xdoc.CreateElement("UserNames");
            if (this.UserNames != null && this.UserNames.Count > 0)
            {
                ele.InnerText = string.Join(",", this.UserNames);
            }
            tadefEle.AppendChild(ele);

            ele = xdoc.CreateElement("IsRuntimeCalculated");
            ele.InnerText = this.IsRuntimeCalculated.ToString();
            tadefEle.AppendChild(ele);
            return xdoc.InnerXml;
        }

        /// <summary>
        /// Appends into the current lists, so loading twice into one instance doubles every entry.
        /// The Roles and IsRuntimeCalculated elements must exist; RoleNames and UserNames may be
        /// absent.
        /// </summary>
        public void DeSerailizeFromXML(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNode node = doc.SelectSingleNode("/RoleBasedTaskActorDefinition/Roles");
            if (!string.IsNullOrEmpty(node.InnerText))
            {
                this.Roles.AddRange(node.InnerText.Split(',').ToList());
            }
            node = doc.SelectSingleNode("/RoleBasedTaskActorDefinition/RoleNames");
            if (node != null && !string.IsNullOrEmpty(node.InnerText))
            {
                this.RoleNames.AddRange(node.InnerText.Split(',').ToList());
            }
            node = doc.SelectSingleNode("/RoleBasedTaskActorDefinition/UserNames");
            if (node != null && !string.IsNullOrEmpty(node.InnerText))
            {
                this.UserNames.AddRange(node.InnerText.Split(',').ToList());
            }
            node = doc.SelectSingleNode("/RoleBasedTaskActorDefinition/IsRuntimeCalculated");
            // Expects the True or False text written by bool.ToString; any other text makes
            // bool.Parse throw.
            this.IsRuntimeCalculated = bool.Parse(node.InnerText);
        }
    }
}
