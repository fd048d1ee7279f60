using System;
using NorbeVex.WorkFlow.Model;
using System.Xml;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Expression based code execution
    /// </summary>
    [Serializable]
    [DataContract]
    public class CodeExpressionCondition : ITaskExpressionConditions, ITaskCondition, IWFXMLSerializable
    {
        /// <summary>
        /// Initialize a new instance of CodeExpressionCondition
        /// </summary>
        public CodeExpressionCondition()
        {
        }

        /// <summary>
        /// Initialize a new expression
        /// </summary>
        /// <param name="expression">Expression to be evaluated</param>
        public CodeExpressionCondition(string expression)
        {
            ConditionExpression = expression;
        }

        /// <summary>
        /// Gets or sets Condition Expression
        /// </summary>
        [DataMember]
        public string ConditionExpression { get; set; }

        /// <summary>
        /// Show conditional expression as string
        /// </summary>
        /// <returns>String representation of Condition</returns>
        public override string ToString()
        {
            return ConditionExpression;
        }

        /// <summary>
        /// Evaluate the condition
        /// </summary>
        /// <param name="workFlowInstance">Workflow instance</param>
        /// <returns>true if the expression evaluates to true. false otherwise</returns>
        public bool Evaluate(WorkflowInstance workFlowInstance)
        {
            // Only WorkflowInput is passed to the evaluator, so unlike TaskExpressionCondition,
            // routed tasks are not visible to the expression.
            return CodeExpressionEvaluator.Evaluate(workFlowInstance.WorkflowInput, ConditionExpression);
        }

        /// <summary>
        /// Serialize condition to XML
        /// </summary>
        /// <returns>XML string</returns>
        public string SerailizeToXML()
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("CodeExpressionCondition");
            doc.AppendChild(root);

            var child = doc.CreateElement("ConditionExpression");
            // InnerText escapes markup characters, so code text containing < or & round-trips
            // unchanged.
            child.InnerText = ConditionExpression;
            root.AppendChild(child);

            return doc.InnerXml;
        }

        /// <summary>
        /// DeSerailize XML to CodeExpressionCondition object
        /// </summary>
        /// <param name="xml">XML string</param>
        public void DeSerailizeFromXML(string xml)
        {
            // A null or empty string leaves ConditionExpression unchanged.
            if (string.IsNullOrEmpty(xml)) return;
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            // Throws NullReferenceException if the ConditionExpression element is missing.
            var xelement = doc.SelectSingleNode("/CodeExpressionCondition/ConditionExpression");
            ConditionExpression = xelement.InnerText;
        }
    }
}
