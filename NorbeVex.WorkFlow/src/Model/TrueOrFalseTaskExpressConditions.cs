using System;
using System.Linq;
using NorbeVex.WorkFlow.Model;
using System.Xml;
using System.Runtime.Serialization;

namespace NorbeVex.WorkFlow.Model
{
    /// <summary>
    /// Expression based task condition
    /// </summary>
    [Serializable]
    [DataContract]
    public class TrueOrFalseTaskExpressConditions : ITaskExpressionConditions, ITaskCondition, IWFXMLSerializable
    {
        /// <summary>
        /// Determine whether the condition is true or false
        /// </summary>
        [DataMember]
        private bool IsTrue { get; set; }

        /// <summary>
        /// Initialize a new instance of TrueTaskExpressionCondition
        /// </summary>
        public TrueOrFalseTaskExpressConditions()
            : this(true)
        {
        }

        /// <summary>
        /// Initialize an instance of TrueOrFalseExpressConditions
        /// </summary>
        /// <param name="istrueCondition">True if expression evaluates to true. false otherwise</param>
        public TrueOrFalseTaskExpressConditions(bool istrueCondition)
        {
            // The constructors, the ConditionExpression setter and DeSerailizeFromXML are the only
            // places that set this. The default constructor sets it to true.
            IsTrue = istrueCondition;
        }

        /// <summary>
        /// Gets or sets the expression.
        /// </summary>
        [DataMember]
        public string ConditionExpression
        {
            // The expression is derived from IsTrue: true gives "1 == 1" and false gives "1 != 1".
            get
            {
                return IsTrue ? "1 == 1" : "1 != 1";
            }
            // Assigning "1 == 1" or "1 != 1" restores IsTrue, as data-contract deserialization does.
            // Other values are ignored.
            set { if (value == "1 == 1") IsTrue = true; else if (value == "1 != 1") IsTrue = false; }
        }

        /// <summary>
        /// Shows the conditional expression as string
        /// </summary>
        /// <returns>Stringified value of Expression</returns>
        public override string ToString()
        {
            return ConditionExpression;
        }

        /// <summary>
        /// Evaluate the expression
        /// </summary>
        /// <param name="workFlowInstance">Workflow instance</param>
        /// <returns>True if the expression evaluates to true. False otherwise.</returns>
        public bool Evaluate(WorkflowInstance workFlowInstance)
        {
            // Returns the fixed value without looking at the workflow instance, which may be null.
            return IsTrue;
        }

        /// <summary>
        /// Serialize condition details to Xml
        /// </summary>
        /// <returns>XML string</returns>
        public string SerailizeToXML()
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("TrueOrFalseTaskExpressCondition");
            doc.AppendChild(root);

            var child = doc.CreateElement("IsTrue");
            // bool.ToString writes "True" or "False", which bool.Parse in DeSerailizeFromXML reads
            // back.
            child.InnerText = IsTrue.ToString();
            root.AppendChild(child);

            return doc.InnerXml;
        }

        /// <summary>
        /// DeSerailize task condition from XMl
        /// </summary>
        /// <param name="xml">XML string</param>
        public void DeSerailizeFromXML(string xml)
        {
            // A null or empty string leaves IsTrue unchanged.
            if (string.IsNullOrEmpty(xml)) return;
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            var xelement = doc.SelectSingleNode("/TrueOrFalseTaskExpressCondition/IsTrue");
            // Throws if the IsTrue element is missing or its text is not a boolean.
            IsTrue = bool.Parse(xelement.InnerText);
        }
    }
}
