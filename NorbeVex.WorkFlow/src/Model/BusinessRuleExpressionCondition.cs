/*
 * Holds a workflow condition of the form 'code = value' and decides it by running the named
 * business rule set against the instance's input and tenant. It then compares the rule's string
 * result with the expected value. The expression can also be written to and read from a small XML
 * document: a BRuleExpressionCondition root with one ConditionExpression child, kept apart from
 * the data contract form.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using NorbeVex.Library;

using NorbeVex.WorkFlow.Service;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Execution;


namespace NorbeVex.WorkFlow.Model
{
    [Serializable]
    [DataContract]
    public class BusinessRuleExpressionCondition : ITaskCondition, IWFXMLSerializable
    {
        public BusinessRuleExpressionCondition() { }
        public BusinessRuleExpressionCondition(string expression)
        {
            ConditionExpression = expression;
        }

        [DataMember]
        public string ConditionExpression { get; set; }

        public override string ToString()
        {
            return ConditionExpression;
        }

        public bool Evaluate(WorkflowInstance workFlowInstance)
        {
            // Exactly one '=' is allowed. 'Approval = Yes' splits into 'Approval' and 'Yes' after
            // trimming. 'A=B=C' gives three parts and 'Approval' gives one, so both are logged and
            // evaluate false. ConditionExpression must be set before this call.
            string[] temp = ConditionExpression.Split('=');
            if (temp.Length != 2)
            {
                LogService.Write("Workflow: Invalid business rule condition expression '{0}'. Must be in this format 'BRuleSetCode = stringValue'", ConditionExpression);
                return false;
            }
            string brCode = temp[0].Trim();
            string value = temp[1].Trim();

            string ruleValue = WorkflowRuleService.InvokeRule(brCode, workFlowInstance.WorkflowInput, workFlowInstance.TenantId);


            // string.Equals is ordinal and case-sensitive, so a rule result of 'yes' does not
            // match 'Yes', and a null rule result yields false.
            return value.Equals(ruleValue);
        }

        #region IWFXMLSerializable Members

        public string SerailizeToXML()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement node = xmlDoc.CreateElement("BRuleExpressionCondition");
            xmlDoc.AppendChild(node);

            XmlElement ele = xmlDoc.CreateElement("ConditionExpression");
            ele.InnerText = this.ConditionExpression;
            node.AppendChild(ele);

            return xmlDoc.InnerXml;
        }

        public void DeSerailizeFromXML(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xml);

            // The path must exist; if the document lacks this element the lookup is null and
            // reading InnerText throws.
            XmlNode ele = xmlDoc.SelectSingleNode("/BRuleExpressionCondition/ConditionExpression");
            this.ConditionExpression = ele.InnerText;
        }

        #endregion
    }

}
