using NorbeVex.Library;

namespace NorbeVex.Rules.Execution.DefaultActivities
{
    /// <summary>
    /// Generic XML Rule to support XML documents as input rather then a combination of variable and expression objects
    /// </summary>
    public class GenericXmlRule : CelloRuleBase
    {
        #region Constructor
        /// <summary>
        /// A generic execution method to handle any input xml. As the input xml is unstructured to the 
        /// rules framework, nothing is registered as facts. The rule variable values are created at runtime dynamically. 
        /// </summary>
        /// <param name="sb">The sb.</param>
        /// <param name="ruleSetCode">The rule set code.</param>
        public GenericXmlRule(RuleSandbox sb, string ruleSetCode, string inputXml) : base(sb, null) 
        {
            // RuleSetCode must be set before the XML is turned into vars.
            this.RuleSetCode = ruleSetCode;
            if (!string.IsNullOrEmpty(inputXml))
            {
                PopulateVarsFromXml(vars, inputXml);
            }
            else
            {
                // An empty string also throws ArgumentNullException.
                throw new System.ArgumentNullException("inputXml", inputXml);
            }
        }
        #endregion

        /// <summary>
        /// Executes the rule set, assuming that the XML data is already available in this instance.
        /// </summary>
        public string Execute()
        {
            base.Execute();
            return GetXmlFromVars(vars);
        }

    }
}
