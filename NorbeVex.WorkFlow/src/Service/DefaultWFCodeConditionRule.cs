using NorbeVex.Rules.Core;
using NorbeVex.Rules.Execution;
using NorbeVex.WorkFlow.Model;

namespace NorbeVex.WorkFlow.Service
{
    /// <summary>
    /// Runs a workflow's rule set over an object input: the input's public properties are the
    /// rule variables (and the whole input is "_wfinput"); the rule set leaves its answer in
    /// "Output".
    /// </summary>
    public class DefaultWFCodeConditionRule : CelloRuleBase
    {
        public DefaultWFCodeConditionRule(RuleSandbox sb, string ruleSetCode, IWorkflowInput workflowInput)
            : base(sb)
        {
            this.RuleSetCode = ruleSetCode;
            this.vars["_wfinput"] = workflowInput;
            this.PopulateVars(this.vars, workflowInput);
        }

        public new string Execute()
        {
            base.Execute();
            return vars["Output"] == null ? string.Empty : vars["Output"].ToString();
        }
    }
}
