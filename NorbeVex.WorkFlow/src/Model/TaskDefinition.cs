/*
 * Base model for a workflow task: identity, code, name, ordinal, audit text, a condition
 * definition, an activity definition and named activity properties. SerailizeToXML writes these
 * under a TaskDefinition root, nesting the condition and activity definitions with their concrete
 * type and assembly names as attributes. DeSerailizeFromXML reads them back and recreates both
 * definitions by reflection before loading their inner XML. Both methods are virtual; subclasses
 * such as ManualTaskDefinition extend the same root and must call the base first. The audit fields
 * and WorkFlowDefinitionId do not appear in the XML.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.Security.Principal;
using System.ServiceModel;
using System.Runtime.Remoting;
using System.Reflection;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class TaskDefinition : IWorkflowItemDefinition, IWFXMLSerializable
    {
        [DataMember]
        public Guid TaskId { get; set; }

        [DataMember]
        public string TaskCode { get; set; }

        [DataMember]
        public string TaskName { get; set; }

        [DataMember]
        public int Ordinal { get; set; }

        [DataMember]
        public ITaskConditionDefinition TaskConditionDefinition { get; set; }

        /// <summary>
        /// Without [DataMember] this property is left out of data-contract serialization; TypeName
        /// and AssemblyName record its type instead.
        /// </summary>
        public ITaskActivityDefinition TaskActivityDefinition { get; set; }

        [DataMember]
        public string TypeName { get; set; }

        [DataMember]
        public string AssemblyName { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public string CreatedOn { get; set; }

        [DataMember]
        public string UpdatedBy { get; set; }

        [DataMember]
        public string UpdatedOn { get; set; }

        [DataMember]
        public Guid WorkFlowDefinitionId { get; set; }

        [DataMember]
        public Dictionary<string, ActivityProperty> ActivityProperties { get; set; }

        /// <summary>
        /// Each new instance gets a fresh TaskId; loading XML overwrites it with the stored one.
        /// </summary>
        public TaskDefinition()
        {
            TaskId = Guid.NewGuid();
            TaskConditionDefinition = new TaskConditionDefinition();
        }

        /// <summary>
        /// Returns null when the resolved type does not implement T, and both callers below check
        /// for that null. A missing assembly or type still throws.
        /// </summary>
        private static T CreateFromTypeName<T>(string assemblyName, string typeName) where T : class
        {
            Type type = System.Reflection.Assembly.Load(assemblyName).GetType(typeName, true);
            if (!typeof(T).IsAssignableFrom(type))
                return null;
            return Activator.CreateInstance(type) as T;
        }

        public virtual string SerailizeToXML()
        {
            XmlDocument xdoc = new XmlDocument();
            XmlElement rEle = xdoc.CreateElement("TaskDefinition");
            xdoc.AppendChild(rEle);

            XmlElement idEle = xdoc.CreateElement("TaskId");
            idEle.InnerText = TaskId.ToString();
            rEle.AppendChild(idEle);

            idEle = xdoc.CreateElement("TaskCode");
            idEle.InnerText = TaskCode;
            rEle.AppendChild(idEle);

            idEle = xdoc.CreateElement("TaskName");
            idEle.InnerText = TaskName;
            rEle.AppendChild(idEle);

            idEle = xdoc.CreateElement("Ordinal");
            idEle.InnerText = Ordinal.ToString();
            rEle.AppendChild(idEle);

            idEle = xdoc.CreateElement("TaskConditionDefinition");
            if (this.TaskConditionDefinition != null)
            {
                idEle.SetAttribute("TypeName", this.TaskConditionDefinition.GetType().FullName);
                idEle.SetAttribute("AssemblyName", this.TaskConditionDefinition.GetType().Assembly.GetName().Name);
                idEle.InnerXml = this.TaskConditionDefinition.SerailizeToXML();
            }
            rEle.AppendChild(idEle);

            idEle = xdoc.CreateElement("TaskActivityDefinition");
            // Stored names are written first so they survive when no activity instance exists.
            if (!string.IsNullOrEmpty(AssemblyName) && !string.IsNullOrEmpty(TypeName))
            {
                idEle.SetAttribute("TypeName", TypeName);
                idEle.SetAttribute("AssemblyName", AssemblyName);
            }
            // A live activity instance overrides the stored names with its actual type, so the
            // instance wins when both are set.
            if (TaskActivityDefinition != null)
            {
                idEle.SetAttribute("TypeName", TaskActivityDefinition.GetType().FullName);
                idEle.SetAttribute("AssemblyName", TaskActivityDefinition.GetType().Assembly.GetName().Name);
                idEle.InnerXml = TaskActivityDefinition.SerailizeToXML();
            }
            rEle.AppendChild(idEle);

            // Properties are written by dictionary key, not by ActivityProperty.Name, and the
            // loader uses that key as the name.
            idEle = xdoc.CreateElement("Properties");
            if (ActivityProperties != null && ActivityProperties.Count > 0)
            {
                foreach (var item in ActivityProperties)
                {
                    XmlElement propEle = xdoc.CreateElement("Property");
                    propEle.SetAttribute("Name", item.Key);
                    propEle.SetAttribute("DataType", item.Value.DataType);
                    propEle.SetAttribute("Value", item.Value.Value);


                    idEle.AppendChild(propEle);
                }
            }
            rEle.AppendChild(idEle);
            return xdoc.InnerXml;
        }

        /// <summary>
        /// Null or empty XML returns at once. TaskId, TaskCode, TaskName, TaskConditionDefinition
        /// and TaskActivityDefinition elements must exist; Ordinal and Properties may be absent.
        /// </summary>
        public virtual void DeSerailizeFromXML(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNode node = doc.SelectSingleNode("/TaskDefinition/TaskId");
            // The Guid constructor throws if the stored id text is not a valid Guid.
            TaskId = new Guid(node.InnerText);

            node = doc.SelectSingleNode("/TaskDefinition/TaskCode");
            TaskCode = node.InnerText;

            node = doc.SelectSingleNode("/TaskDefinition/TaskName");
            TaskName = node.InnerText;

            node = doc.SelectSingleNode("/TaskDefinition/Ordinal");
            // Without an Ordinal element the current value, 0 on a new instance, is kept.
            if (node != null)
                Ordinal = int.Parse(node.InnerText);

            XmlElement element = doc.SelectSingleNode("/TaskDefinition/TaskConditionDefinition") as XmlElement;
            if (!string.IsNullOrEmpty(element.GetAttribute("AssemblyName")) && !string.IsNullOrEmpty(element.GetAttribute("TypeName")))
            {
                // A type that does not implement the interface yields null, which replaces the
                // constructor's default condition.
                this.TaskConditionDefinition = CreateFromTypeName<ITaskConditionDefinition>(element.GetAttribute("AssemblyName"), element.GetAttribute("TypeName"));
                if (this.TaskConditionDefinition != null)
                    this.TaskConditionDefinition.DeSerailizeFromXML(element.InnerXml);
            }

            element = doc.SelectSingleNode("/TaskDefinition/TaskActivityDefinition") as XmlElement;
            if (!string.IsNullOrEmpty(element.GetAttribute("AssemblyName")) && !string.IsNullOrEmpty(element.GetAttribute("TypeName")))
            {
                TaskActivityDefinition = CreateFromTypeName<ITaskActivityDefinition>(element.GetAttribute("AssemblyName"), element.GetAttribute("TypeName"));
                if (TaskActivityDefinition != null)
                    TaskActivityDefinition.DeSerailizeFromXML(element.InnerXml);
                // The names are kept even when the created instance is null, so the next save
                // still writes them.
                TypeName = element.GetAttribute("TypeName");
                AssemblyName = element.GetAttribute("AssemblyName");
            }

            XmlNodeList nodes = doc.SelectNodes("/TaskDefinition/Properties/Property");
            if (nodes != null && nodes.Count > 0)
            {
                // A new dictionary is made only when at least one Property element exists;
                // otherwise ActivityProperties keeps its current value, null on a new instance.
                this.ActivityProperties = new Dictionary<string, ActivityProperty>();
                foreach (XmlElement ele in nodes)
                {
                    String pName = ele.GetAttribute("Name");
                    ActivityProperty prop = new ActivityProperty();
                    prop.Name = pName;
                    prop.DataType = ele.GetAttribute("DataType");
                    prop.Value = ele.GetAttribute("Value");
                    // Dictionary.Add throws on a repeated Name; XML written by this class has
                    // unique names because they come from dictionary keys.
                    ActivityProperties.Add(pName, prop);
                }
            }
        }




    }
}
