/*
 * Routing rules between workflow tasks: each rule links a set of input task ids through a
 * condition to output task ids, and the if/else form adds separate output lists for each branch.
 * Both rule types write their Guid lists as comma-joined text and store the condition's concrete
 * type and assembly names as attributes, so loading can recreate it by reflection before handing
 * it its inner XML. Loading replaces a list only when its element has text, so an empty element
 * keeps the list from the constructor. RoutingConditionService evaluates a routing table's
 * conditions together and picks the outputs to follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using System.Data;
using System.Security.Principal;
using System.ServiceModel;
using System.Transactions;
using NorbeVex.Library;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// A single routing rule whose condition decides whether control moves from the input tasks to
    /// the output tasks.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RoutingConditions : IRoutingCondition, IWFXMLSerializable
    {
        [DataMember]
        public List<Guid> InputTaskIds { get; set; }

        [DataMember]
        public ITaskCondition Condition { get; set; }

        [DataMember]
        public List<Guid> OutputTaskIds { get; set; }

        public RoutingConditions()
        {
            InputTaskIds = new List<Guid>();
            OutputTaskIds = new List<Guid>();
            // A TaskExpressionCondition is the default, and it stays when loaded XML carries no
            // condition type.
            Condition = new TaskExpressionCondition();
        }

        /// <summary>
        /// Returns null instead of throwing when the resolved type does not implement T; a missing
        /// assembly or type still throws.
        /// </summary>
        private static T CreateFromTypeName<T>(string assemblyName, string typeName) where T : class
        {
            Type type = System.Reflection.Assembly.Load(assemblyName).GetType(typeName, true);
            if (!typeof(T).IsAssignableFrom(type))
                return null;
            return Activator.CreateInstance(type) as T;
        }

        public string SerailizeToXML()
        {
            XmlDocument xdoc = new XmlDocument();
            XmlElement rEle = xdoc.CreateElement("RoutingConditions");
            xdoc.AppendChild(rEle);

            XmlElement idsEle = xdoc.CreateElement("InputTaskIds");
            if (this.InputTaskIds != null)
            {
                // Guids are written in the default hyphenated form, for example two ids become
                // "id1,id2" with no spaces, which new Guid parses back.
                idsEle.InnerText = string.Join(",", this.InputTaskIds);
            }
            rEle.AppendChild(idsEle);

            idsEle = xdoc.CreateElement("OutputTaskIds");
            if (this.OutputTaskIds != null)
            {
                idsEle.InnerText = string.Join(",", this.OutputTaskIds);
            }
            rEle.AppendChild(idsEle);

            idsEle = xdoc.CreateElement("Condition");
            if (Condition != null)
            {
                idsEle.SetAttribute("TypeName", Condition.GetType().FullName);
                idsEle.SetAttribute("AssemblyName", Condition.GetType().Assembly.GetName().Name);
                // The condition's own root element is nested here, and the loader passes this
                // InnerXml back to the same condition type.
                idsEle.InnerXml = Condition.SerailizeToXML();
            }
            rEle.AppendChild(idsEle);
            return xdoc.InnerXml;
        }

        /// <summary>
        /// Null or empty XML returns at once and keeps every current value. Otherwise the
        /// InputTaskIds, OutputTaskIds and Condition elements must all be present.
        /// </summary>
        public void DeSerailizeFromXML(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNode node = doc.SelectSingleNode("/RoutingConditions/InputTaskIds");
            if (!string.IsNullOrEmpty(node.InnerText))
                this.InputTaskIds = node.InnerText.Split(',').Select(id => new Guid(id)).ToList();

            node = doc.SelectSingleNode("/RoutingConditions/OutputTaskIds");
            if (!string.IsNullOrEmpty(node.InnerText))
                this.OutputTaskIds = node.InnerText.Split(',').Select(id => new Guid(id)).ToList();

            XmlElement element = doc.SelectSingleNode("/RoutingConditions/Condition") as XmlElement;
            // A Condition element written from a null condition has no attributes, so the default
            // condition is kept.
            if (!string.IsNullOrEmpty(element.GetAttribute("AssemblyName")) && !string.IsNullOrEmpty(element.GetAttribute("TypeName")))
            {
                Condition = CreateFromTypeName<ITaskCondition>(element.GetAttribute("AssemblyName"), element.GetAttribute("TypeName"));
                Condition.DeSerailizeFromXML(element.InnerXml);
            }
        }
    }

    /// <summary>
    /// If-else condition-based routing condition
    /// </summary>
    public class IfElseRoutingContion : IRoutingCondition, IWFXMLSerializable
    {
        /// <summary>
        /// Lists start empty so a rule with no ids still serializes as empty elements; the
        /// condition starts null here.
        /// </summary>
        public IfElseRoutingContion()
        {
            InputTaskIds = new List<Guid>();
            IfNodeOutputIds = new List<Guid>();
            ElseNodeOutputIds = new List<Guid>();
        }

        /// <summary>
        /// Same lookup as in RoutingConditions: null when the type does not implement T.
        /// </summary>
        private static T CreateFromTypeName<T>(string assemblyName, string typeName) where T : class
        {
            Type type = System.Reflection.Assembly.Load(assemblyName).GetType(typeName, true);
            if (!typeof(T).IsAssignableFrom(type))
                return null;
            return Activator.CreateInstance(type) as T;
        }

        [DataMember]
        public List<Guid> InputTaskIds { get; set; }

        [DataMember]
        public ITaskCondition Condition { get; set; }

        [DataMember]
        public List<Guid> OutputTaskIds { get; set; }

        /// <summary>
        /// Gets or sets the if node output ids.
        /// </summary>
        /// <value>The if node output ids.</value>
        [DataMember]
        public List<Guid> IfNodeOutputIds { get; set; }

        /// <summary>
        /// Gets or sets the else node output ids.
        /// </summary>
        /// <value>The else node output ids.</value>
        [DataMember]
        public List<Guid> ElseNodeOutputIds { get; set; }

        /// <summary>
        /// Writes elements in the order inputs, outputs, condition, if outputs, else outputs; the
        /// loader finds them by path, so order itself is not relied on.
        /// </summary>
        public string SerailizeToXML()
        {
            XmlDocument xdoc = new XmlDocument();
            XmlElement rEle = xdoc.CreateElement("IfElseRoutingContion");
            xdoc.AppendChild(rEle);

            XmlElement idsEle = xdoc.CreateElement("InputTaskIds");
            if (this.InputTaskIds != null)
            {
                idsEle.InnerText = string.Join(",", this.InputTaskIds);
            }
            rEle.AppendChild(idsEle);

            idsEle = xdoc.CreateElement("OutputTaskIds");
            if (this.OutputTaskIds != null)
            {
                idsEle.InnerText = string.Join(",", this.OutputTaskIds);
            }
            rEle.AppendChild(idsEle);

            idsEle = xdoc.CreateElement("Condition");
            if (Condition != null)
            {
                idsEle.SetAttribute("TypeName", Condition.GetType().FullName);
                idsEle.SetAttribute("AssemblyName", Condition.GetType().Assembly.GetName().Name);
                idsEle.InnerXml = Condition.SerailizeToXML();
            }
            rEle.AppendChild(idsEle);

            // The if and else branch lists follow the same comma-joined Guid format as the other
            // lists.
            idsEle = xdoc.CreateElement("IfNodeOutputIds");
            if (this.IfNodeOutputIds != null)
            {
                idsEle.InnerText = string.Join(",", this.IfNodeOutputIds);
            }
            rEle.AppendChild(idsEle);

            idsEle = xdoc.CreateElement("ElseNodeOutputIds");
            if (this.ElseNodeOutputIds != null)
            {
                idsEle.InnerText = string.Join(",", this.ElseNodeOutputIds);
            }
            rEle.AppendChild(idsEle);

            return xdoc.InnerXml;
        }

        /// <summary>
        /// Null or empty XML returns at once. All five child elements must exist, including
        /// IfNodeOutputIds and ElseNodeOutputIds.
        /// </summary>
        public void DeSerailizeFromXML(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNode node = doc.SelectSingleNode("/IfElseRoutingContion/InputTaskIds");
            if (!string.IsNullOrEmpty(node.InnerText))
                this.InputTaskIds = node.InnerText.Split(',').Select(id => new Guid(id)).ToList();

            node = doc.SelectSingleNode("/IfElseRoutingContion/OutputTaskIds");
            if (!string.IsNullOrEmpty(node.InnerText))
                this.OutputTaskIds = node.InnerText.Split(',').Select(id => new Guid(id)).ToList();

            XmlElement element = doc.SelectSingleNode("/IfElseRoutingContion/Condition") as XmlElement;
            if (!string.IsNullOrEmpty(element.GetAttribute("AssemblyName")) && !string.IsNullOrEmpty(element.GetAttribute("TypeName")))
            {
                // Runs only when type attributes exist, so a condition saved as null stays null
                // after loading.
                Condition = CreateFromTypeName<ITaskCondition>(element.GetAttribute("AssemblyName"), element.GetAttribute("TypeName"));
                Condition.DeSerailizeFromXML(element.InnerXml);
            }

            node = doc.SelectSingleNode("/IfElseRoutingContion/IfNodeOutputIds");
            // An empty element keeps the constructor's empty list.
            if (!string.IsNullOrEmpty(node.InnerText))
                this.IfNodeOutputIds = node.InnerText.Split(',').Select(id => new Guid(id)).ToList();

            node = doc.SelectSingleNode("/IfElseRoutingContion/ElseNodeOutputIds");
            if (!string.IsNullOrEmpty(node.InnerText))
                this.ElseNodeOutputIds = node.InnerText.Split(',').Select(id => new Guid(id)).ToList();
        }
    }

    public class RoutingConditionService
    {
        public class ExecutionStatus
        {
        }

        public class Outcome
        {
        }

        /// <summary>
        /// Treats all conditions of the table as one AND: the first condition that evaluates false
        /// makes the method return null at once. When every condition passes, the result is the
        /// OutputTaskIds of the first rule only, whatever the later rules list. For example, with
        /// two rules that both pass, the first rule's outputs are returned; if the second fails,
        /// the result is null. Callers can therefore tell a blocked route (null) from a rule with
        /// no outputs (an empty list).
        /// </summary>
        public static List<Guid> EvaluateRoutingCondition(RoutingTable routingTable, WorkflowInstance instance)
        {
            foreach (var condition in routingTable.RoutingConditions)
            {

                if (!condition.Condition.Evaluate(instance))
                {
                    return null;
                }
            }

            return routingTable.RoutingConditions[0].OutputTaskIds;
        }
    }
}
