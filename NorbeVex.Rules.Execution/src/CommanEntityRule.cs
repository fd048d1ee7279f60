/*
 * Rule command for an entity: the rule set code comes from the given name instead of an attribute,
 * and the entity is stored as the __entity fact that EntityRuleActivity reads.
 */
using NorbeVex.Model;
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Execution
{
    public class CommanEntityRule : CelloRuleBase
    {
        public CommanEntityRule(RuleSandbox sb, string ruleName, BaseEntity entity)
            : base(sb)
        {
            RuleSetCode = ruleName;
            this.vars["__entity"] = entity;
        }
    }
}
