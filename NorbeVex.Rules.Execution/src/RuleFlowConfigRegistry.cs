using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// A repository of all the flow configurations for the rules, indexed by a RuleFlowConfigIdentifier
    /// </summary>
    public class RuleFlowConfigRegistry : RegistryBase<RuleFlowConfigIdentifier, RuleFlowConfig>, IRuleFlowConfigRegistry
    {
        /// <summary>
        /// Keys each flow by plan behaviour, ruleset code and group code. Duplicates are handled
        /// however RegistryBase.Add treats repeated keys.
        /// </summary>
        public void Add(RuleFlowConfigList configs)
        {
            foreach (RuleFlowConfig r in configs)
            {
                RuleFlowConfigIdentifier key = new RuleFlowConfigIdentifier();
                key.PlanBehaviorCode = r.PlanBehaviorCode;
                key.RulesetCode = r.Code;
                key.RulesetGroupCode = r.GroupCode;

                base.Add(key, r);
            } 
        }
    }
}
