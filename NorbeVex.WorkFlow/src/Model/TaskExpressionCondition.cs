using System;
using NorbeVex.Library;
using System.Xml;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Task condition based on an expression
    /// </summary>
    [Serializable]
    [DataContract]
    public class TaskExpressionCondition : ITaskExpressionConditions, ITaskCondition, IWFXMLSerializable
    {
        /// <summary>
        /// Gets or sets Condition expression
        /// </summary>
        [DataMember]
        public string ConditionExpression { get; set; }

        /// <summary>
        /// Initialize a new instance of TaskExpressionCondition 
        /// </summary>
        public TaskExpressionCondition()
        {
        }

        /// <summary>
        /// Initialize a new instance of TaskExpressionCondition 
        /// </summary>
        /// <param name="expression">Expression</param>
        public TaskExpressionCondition(string expression)
        {
            ConditionExpression = expression;
        }

        /// <summary>
        /// Show condition expression
        /// </summary>
        public override string ToString()
        {
            return ConditionExpression;
        }

        /// <summary>
        /// Evaluate the expression
        /// </summary>
        /// <param name="workFlowInstance">Workflow instance</param>
        /// <returns>True if Expression is evaluated to true. false - otherwise</returns>
        public bool Evaluate(WorkflowInstance workFlowInstance)
        {
            // A new Parser is built on each call. The expression is parsed against the instance's
            // RoutedTasks, so those tasks must be filled in before this runs.
            var pr = new Parser();
            var tasks = workFlowInstance.RoutedTasks;
            var node = pr.Parse(ConditionExpression, tasks);

            // The parsed node is evaluated with a null argument; all of its data comes from the
            // routed tasks given at parse time.
            return node.Evaluate(null);
        }

        /// <summary>
        /// Serialize task condition expression to Xml
        /// </summary>
        /// <returns>XML string</returns>
        public string SerailizeToXML()
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("TaskExpressionCondition");
            doc.AppendChild(root);

            var child = doc.CreateElement("ConditionExpression");
            // InnerText escapes characters such as < and &, so any expression text survives the
            // round trip.
            child.InnerText = ConditionExpression;
            root.AppendChild(child);

            return doc.InnerXml;
        }

        /// <summary>
        /// De serialize an xml to condition object
        /// </summary>
        /// <param name="xml">XML string</param>
        public void DeSerailizeFromXML(string xml)
        {
            // A null or empty string leaves ConditionExpression unchanged.
            if (string.IsNullOrEmpty(xml)) return;
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            // Throws NullReferenceException if the ConditionExpression element is missing.
            var xelement = doc.SelectSingleNode("/TaskExpressionCondition/ConditionExpression");
            ConditionExpression = xelement.InnerText;
        }
    }
}
