using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Runs the ruleset and returns its Output variable as a string.
    /// </summary>
    [RuleSetAttribute("XmlInputRule", ScreenType.Activity, Name = "Xml Input Rule", Description = "Store the output string in 'Output' variable.")]
    public class XmlInputRule : CelloRuleBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XmlInputRule"/> class.
        /// </summary>
        /// <param name="sb">The sb.</param>
        /// <param name="ruleSetCode">The rule set code.</param>
        /// <param name="inputXml">The input XML.</param>
        /// <param name="ruleInputObj">The rule input obj.</param>
        /// <param name="inputObjects">The input objects.</param>
        public XmlInputRule(RuleSandbox sb, string ruleSetCode, string inputXml, IRuleInput ruleInputObj=null, object[] inputObjects = null)
            : base(sb, new IRuleInput[] { ruleInputObj })
        {
            this.RuleSetCode = ruleSetCode;
            // These keys are the ones XmlInputActivity reads when populating facts.
            this.vars["_wfinputxml"] = inputXml;
            this.vars["_wfinputobjects"] = inputObjects;
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns></returns>
        public string Execute()
        {
            base.Execute();
            // Returns an empty string instead of null when Output holds no value.
            if (vars["Output"] == null)
            {
                return string.Empty;
            }

            return vars["Output"].ToString();
        }
    }
}
