/*
 * Runs a rule set against workflow input inside the rule sandbox for the given tenant and returns
 * the rule's string result. The input's runtime type picks the runner: WFXmlInput hands only its
 * XmlInput to XmlInputRule, and any other input goes whole to DefaultWFCodeConditionRule.
 */
using System.Data.Common;

using NorbeVex.Library;
using NorbeVex.Model;

using NorbeVex.Rules.Core;
using NorbeVex.Rules.Execution;
using NorbeVex.WorkFlow.Model;



namespace NorbeVex.WorkFlow.Service
{
    public static class WorkflowRuleService
    {
        public static string InvokeRule(string ruleSetCode, IWorkflowInput workflowInput, string tenantId)
        {
            RuleSandbox sandBox = Rules.Execution.Rules.GetSandbox(tenantId);

            // Xml Input
            if (workflowInput is WFXmlInput)
            {
                // The as cast cannot yield null here, since the is check above already matched
                // WFXmlInput.
                XmlInputRule ruleExecute = new XmlInputRule(sandBox, ruleSetCode, (workflowInput as WFXmlInput).XmlInput, null, null);
                return ruleExecute.Execute();
            }
            else
            {
                DefaultWFCodeConditionRule rule = new DefaultWFCodeConditionRule(sandBox, ruleSetCode, workflowInput);
                return rule.Execute();
            }
        }
    }
}
