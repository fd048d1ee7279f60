/*
 * Holds a versioned workflow definition: its identity, tenant, status, audit data and a flat list
 * of item definitions such as tasks and routers. Its XML form keeps only the tenant id and the
 * items. Each item is wrapped in an Item element with its type and assembly names, so
 * deserialization can recreate it by reflection and hand it its own XML; a TaskRouterDefinition
 * item therefore nests its own root element inside an Item. TaskDefinitions gives a lazily built
 * lookup of the task items by id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using System.Resources;
using System.Reflection;
using System.Xml;
using System.Runtime.Remoting;

namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class WorkflowDefinition : IWFXMLSerializable
    {

        /// <summary>
        /// Cache behind TaskDefinitions; it stays null until the first read.
        /// </summary>
        private Dictionary<string, TaskDefinition> _taskDefs;
        /// <summary>
        /// Unique Identifier of WF Definition
        /// </summary>
        [DataMember]
        public Guid DefinitionId { get; set; }

        [DataMember]
        public WorkflowModel WfModel { get; set; }

        /// <summary>
        /// To Track WorkFlow Status
        /// </summary>
        [DataMember]
        public WorkflowDefinitionStatus Status { get; set; }

        /// <summary>
        /// ITenant ID
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Filter Id when filter for tenant specific workflow is used.
        /// </summary>
        [DataMember]
        public string FilterId { get; set; }

        /// <summary>
        /// Work Flow ID - Defines Unique Identification across versions in DB storage
        /// </summary>
        [DataMember]
        public Guid WfId { get; set; }

        /// <summary>
        /// Version of the workflow definition
        /// </summary>
        [DataMember]
        public int Version { get; set; }

        /// <summary>
        /// Serialized XML structure of Workflow definition as string
        /// </summary>
        [DataMember]
        public string DefinitionXml { get; set; }

        /// <summary>
        /// Work flow created by
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Work Flow Last updated by
        /// </summary>
        [DataMember]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Creation Date
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Updated Date
        /// </summary>
        [DataMember]
        public DateTime UpdatedOn { get; set; }

        [DataMember]
        public List<IWorkflowItemDefinition> WorkflowItemDefinitions { get; set; }

        internal Dictionary<string, TaskDefinition> TaskDefinitions
        {
            get
            {
                // The cache is built once and never rebuilt here, so items added or replaced
                // later, including by DeSerailizeFromXML, do not appear; read it only once the
                // item list is final. Keys are TaskId strings, so two tasks with the same id make
                // ToDictionary throw, and a null item list makes Where throw.
                if (_taskDefs == null)
                {
                    _taskDefs = this.WorkflowItemDefinitions.Where(x => x is TaskDefinition).ToDictionary(x => ((TaskDefinition)x).TaskId.ToString(), v => v as TaskDefinition);
                }
                return _taskDefs;
            }
        }

        /// <summary>
        /// New definitions get a fresh DefinitionId and start as Draft at version 0 with an empty
        /// item list.
        /// </summary>
        public WorkflowDefinition()
        {
            this.DefinitionId = Guid.NewGuid();
            this.Status = WorkflowDefinitionStatus.Draft;

            this.WorkflowItemDefinitions = new List<IWorkflowItemDefinition>();

            this.Version = 0;
        }

        /// <summary>
        /// Serailize the FlowItemDefinition to XML
        /// </summary>
        /// <returns></returns>
        public string SerailizeToXML()
        {

            XmlDocument xmlDoc = new XmlDocument();
            XmlElement wfNode = xmlDoc.CreateElement("WorkflowDefinition");

            xmlDoc.AppendChild(wfNode);

            XmlElement wfTenantIdNode = xmlDoc.CreateElement("TenantId");
            wfTenantIdNode.InnerText = this.TenantId;
            wfNode.AppendChild(wfTenantIdNode);

            // These element names, including WorkflowDefinitonItems, must match the XPath strings
            // in DeSerailizeFromXML exactly.
            XmlElement wfModelXmlElem = xmlDoc.CreateElement("WorkflowDefinitonItems");
            wfNode.AppendChild(wfModelXmlElem);

            foreach (IWorkflowItemDefinition workFlowItemDefinition in this.WorkflowItemDefinitions)
            {
                XmlElement subItemXemlElem = xmlDoc.CreateElement("Item");
                subItemXemlElem.SetAttribute("TypeName", workFlowItemDefinition.GetType().FullName);

                subItemXemlElem.SetAttribute("AssemblyName", workFlowItemDefinition.GetType().Assembly.GetName().Name);

                // Assigning InnerXml parses the item's XML, so malformed item output throws here.
                subItemXemlElem.InnerXml = workFlowItemDefinition.SerailizeToXML();

                wfModelXmlElem.AppendChild(subItemXemlElem);

            }
            return xmlDoc.InnerXml;
        }
        /// <summary>
        /// Deserialize the FlowItemDefinition from XML
        /// </summary>
        public void DeSerailizeFromXML(string xml)
        {
            // Null or empty input leaves the definition unchanged.
            if (string.IsNullOrEmpty(xml))
                return;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            XmlNodeList itemList = xmlDoc.SelectNodes("/WorkflowDefinition/WorkflowDefinitonItems/Item");

            // TenantId is replaced only when its element exists; an empty element sets it to an
            // empty string.
            XmlNode wfTenantIdNode = xmlDoc.SelectSingleNode("/WorkflowDefinition/TenantId");
            if (wfTenantIdNode != null)
            {
                TenantId = wfTenantIdNode.InnerText;
            }
            if (WorkflowItemDefinitions == null)
            {
                WorkflowItemDefinitions = new List<IWorkflowItemDefinition>();
            }
            // Unlike TaskRouterDefinition, this list is always cleared, so XML without items
            // leaves the definition with none. Missing attributes are not checked first, so an
            // empty AssemblyName reaches Assembly.Load, which throws.
            WorkflowItemDefinitions.Clear();
            foreach (XmlElement itemNode in itemList)
            {
                Type itemType = ResolveItemType(itemNode.GetAttribute("AssemblyName"), itemNode.GetAttribute("TypeName"));

                IWorkflowItemDefinition workflowItem = itemType == null
                    ? null
                    : Activator.CreateInstance(itemType) as IWorkflowItemDefinition;

                // Each item is added before it reads its XML, so a failure in its
                // DeSerailizeFromXML leaves a partly filled item in the list and stops the loop.
                if (workflowItem != null)
                {
                    WorkflowItemDefinitions.Add(workflowItem);
                    workflowItem.DeSerailizeFromXML(itemNode.InnerXml);
                }
            }
        }

        /// <summary>
        /// Load and GetType throw for a missing assembly or type, so null means only that the type
        /// is not a concrete class implementing IWorkflowItemDefinition.
        /// </summary>
        private static Type ResolveItemType(string assemblyName, string typeName)
        {
            Type type = Assembly.Load(assemblyName).GetType(typeName, true);
            return typeof(IWorkflowItemDefinition).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract ? type : null;
        }
    }
}
