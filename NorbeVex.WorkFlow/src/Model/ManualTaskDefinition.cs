/*
 * Extends the base task definition with a URL and an actor definition of any ITaskActorDefinition
 * type. Serializing first takes the base XML, reparses it and appends Url and ActorDefinition
 * under the same TaskDefinition root. Loading runs the base loader on the same string, then reads
 * the two extra elements, rebuilding the actor by the type and assembly names stored as
 * attributes.
 */
using System;

using System.Xml;
using System.Security.Principal;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class ManualTaskDefinition : TaskDefinition
    {
        public ManualTaskDefinition()
        {

        }

        /// <summary>
        /// Loads the assembly by name and resolves the type, throwing if it is not found; a type
        /// that does not implement T raises InvalidCastException. The type needs a parameterless
        /// constructor for Activator.
        /// </summary>
        private static T CreateFromTypeName<T>(string assemblyName, string typeName) where T : class
        {
            Type type = System.Reflection.Assembly.Load(assemblyName).GetType(typeName, true);
            if (!typeof(T).IsAssignableFrom(type))
                throw new InvalidCastException(typeName);
            return (T)Activator.CreateInstance(type);
        }


        /// <summary>
        /// Without [DataMember] this property is left out of data-contract serialization; only the
        /// XML methods below carry it.
        /// </summary>
        public ITaskActorDefinition ActorDefinition { get; set; }

        [DataMember]
        public string Url { get; set; }

        public override string SerailizeToXML()
        {
            // The base XML already holds every TaskDefinition element, so only the two extra ones
            // are appended.
            string xml = base.SerailizeToXML();
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(xml);

            XmlElement ele = xdoc.CreateElement("Url");
            ele.InnerText = this.Url;
            xdoc.DocumentElement.AppendChild(ele);

            ele = xdoc.CreateElement("ActorDefinition");
            if (this.ActorDefinition != null)
            {
                ele.SetAttribute("TypeName", this.ActorDefinition.GetType().FullName);
                ele.SetAttribute("AssemblyName", this.ActorDefinition.GetType().Assembly.GetName().Name);
                ele.InnerXml = this.ActorDefinition.SerailizeToXML();
            }
            xdoc.DocumentElement.AppendChild(ele);

            return xdoc.InnerXml;
        }

        public override void DeSerailizeFromXML(string xml)
        {
            // The base loader reads the shared elements, which is why both methods use the
            // TaskDefinition root.
            base.DeSerailizeFromXML(xml);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            // Url is optional, so older XML without it loads and leaves the property unchanged.
            XmlNode node = doc.SelectSingleNode("/TaskDefinition/Url");
            if (node != null)
            {
                this.Url = node.InnerText;
            }
            node = doc.SelectSingleNode("/TaskDefinition/ActorDefinition");

            if (node != null)
            {
                string typeName = (node as XmlElement).GetAttribute("TypeName");
                string assemblyName = (node as XmlElement).GetAttribute("AssemblyName");
                // An empty ActorDefinition element, written when the actor was null, has no
                // attributes and is skipped.
                if (!string.IsNullOrEmpty(typeName) && !string.IsNullOrEmpty(assemblyName))
                {
                    this.ActorDefinition = CreateFromTypeName<ITaskActorDefinition>(assemblyName, typeName);
                    this.ActorDefinition.DeSerailizeFromXML(node.InnerXml);
                }
            }
        }

    }


}
