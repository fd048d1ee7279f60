/*
 * Defines a routing point in a workflow: the tasks that feed it, the tasks it sends to in the
 * normal and else cases, and a table of routing conditions. Its hand-built XML form keeps only the
 * id, name, visibility, router type and routing conditions, while the definition id, audit fields
 * and task lists travel only as data-contract members. Each condition is written with its type and
 * assembly names, so deserialization can recreate it by reflection and let it read its own XML.
 */
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Remoting;
using System.Reflection;
using System;


namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class TaskRouterDefinition : IWorkflowItemDefinition, IWFXMLSerializable
    {
        [DataMember]
        public Guid RouterId { get; set; }

        [DataMember]
        public string RouterName { get; set; }

        [DataMember]
        public Guid WorkFlowDefinitionId { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public string CreatedOn { get; set; }

        [DataMember]
        public string UpdatedBy { get; set; }

        [DataMember]
        public string UpdatedOn { get; set; }

        [DataMember]
        public List<TaskDefinition> RegisteredInputTasks { get; set; }

        [DataMember]
        public List<TaskDefinition> RegisteredOutputTasks { get; set; }

        [DataMember]
        public List<TaskDefinition> RegisteredElseOutputTasks { get; set; }

        [DataMember]
        public RoutingTable RoutingTable { get; set; }

        [DataMember]
        public bool IsVisible { get; set; }

        [DataMember]
        public RouterType RouterType { get; set; }


        /// <summary>
        /// A new router gets a fresh id, the name Router, visibility on, empty task lists and an
        /// empty routing table; RouterType keeps its default enum value.
        /// </summary>
        public TaskRouterDefinition()
        {
            this.RouterId = Guid.NewGuid();
            this.RouterName = "Router";
            this.IsVisible = true;
            this.RegisteredInputTasks = new List<TaskDefinition>();
            this.RegisteredOutputTasks = new List<TaskDefinition>();
            this.RegisteredElseOutputTasks = new List<TaskDefinition>();
            RoutingTable = new RoutingTable();
        }

        public string SerailizeToXML()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement routerNode = xmlDoc.CreateElement("TaskRouterDefinition");

            xmlDoc.AppendChild(routerNode);

            XmlElement xmlElem = xmlDoc.CreateElement("RouterId");
            xmlElem.InnerText = this.RouterId.ToString();
            routerNode.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("RouterName");
            xmlElem.InnerText = this.RouterName;
            routerNode.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("IsVisible");
            xmlElem.InnerText = this.IsVisible.ToString();
            routerNode.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("RouterType");
            xmlElem.InnerText = this.RouterType.ToString();
            routerNode.AppendChild(xmlElem);

            xmlElem = xmlDoc.CreateElement("RoutingTable");
            routerNode.AppendChild(xmlElem);

            // Each condition becomes an Item whose TypeName and AssemblyName attributes name its
            // concrete type and whose content is the condition's own XML; assigning InnerXml
            // parses that string, so a condition that returns malformed XML makes this throw.
            foreach (IRoutingCondition routingCondition in this.RoutingTable.RoutingConditions)
            {
                XmlElement routingConditionXemlElem = xmlDoc.CreateElement("Item");
                routingConditionXemlElem.SetAttribute("TypeName", routingCondition.GetType().FullName);

                routingConditionXemlElem.SetAttribute("AssemblyName", routingCondition.GetType().Assembly.GetName().Name);

                routingConditionXemlElem.InnerXml = routingCondition.SerailizeToXML();

                xmlElem.AppendChild(routingConditionXemlElem);
            }

            return xmlDoc.InnerXml;
        }

        public void DeSerailizeFromXML(string xml)
        {
            // Null or empty input leaves every property unchanged.
            if (string.IsNullOrEmpty(xml))
                return;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            // Each field is overwritten only when its element exists; new Guid and bool.Parse
            // throw FormatException on bad text, and any fields read before that point have
            // already been applied.
            XmlNode routerIdNode = xmlDoc.SelectSingleNode("/TaskRouterDefinition/RouterId");
            if (routerIdNode != null)
                RouterId = new Guid(routerIdNode.InnerText);

            routerIdNode = xmlDoc.SelectSingleNode("/TaskRouterDefinition/RouterName");
            if (routerIdNode != null)
                RouterName = routerIdNode.InnerText;

            routerIdNode = xmlDoc.SelectSingleNode("/TaskRouterDefinition/IsVisible");
            if (routerIdNode != null)
                IsVisible = bool.Parse(routerIdNode.InnerText);

            routerIdNode = xmlDoc.SelectSingleNode("/TaskRouterDefinition/RouterType");

            if (routerIdNode != null)
            {
                // Text equal to the IfElse name maps to enum value 1 and any other non-empty text
                // to 0, so "IfElse" gives 1; empty text keeps the current RouterType.
                if (!string.IsNullOrEmpty(routerIdNode.InnerText))
                {
                    RouterType = (RouterType)(RouterType.IfElse.ToString().Equals(routerIdNode.InnerText) ? 1 : 0);
                }

            }



            XmlNodeList routingConditionXmlNodes = xmlDoc.SelectNodes("/TaskRouterDefinition/RoutingTable/Item");

            // Existing conditions are cleared only when at least one Item is present, so XML with
            // an empty RoutingTable keeps the conditions already in the table.
            if (routingConditionXmlNodes != null && routingConditionXmlNodes.Count > 0)
            {
                RoutingTable.RoutingConditions.Clear();

                foreach (XmlElement routingConditionNode in routingConditionXmlNodes)
                {
                    // Items missing either attribute are skipped, as are resolved types that are
                    // not concrete IRoutingCondition classes.
                    if (!string.IsNullOrEmpty(routingConditionNode.GetAttribute("AssemblyName")) && !string.IsNullOrEmpty(routingConditionNode.GetAttribute("TypeName")))
                    {
                        Type routingConditionType = ResolveRoutingConditionType(routingConditionNode.GetAttribute("AssemblyName"), routingConditionNode.GetAttribute("TypeName"));
                        if (routingConditionType == null)
                            continue;

                        // This needs a public parameterless constructor. The condition joins the
                        // table before it reads its XML, so if its DeSerailizeFromXML throws, a
                        // partly filled condition stays in the table.
                        IRoutingCondition routingCondition = Activator.CreateInstance(routingConditionType) as IRoutingCondition;

                        RoutingTable.RoutingConditions.Add(routingCondition);

                        routingCondition.DeSerailizeFromXML(routingConditionNode.InnerXml);
                    }
                }
            }
        }

        /// <summary>
        /// Assembly.Load throws for an assembly it cannot find, and GetType with throwOnError
        /// throws for a missing type, so null means only that the type is not a concrete class
        /// implementing IRoutingCondition.
        /// </summary>
        private static Type ResolveRoutingConditionType(string assemblyName, string typeName)
        {
            Type type = Assembly.Load(assemblyName).GetType(typeName, true);
            return typeof(IRoutingCondition).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract ? type : null;
        }
    }
}
