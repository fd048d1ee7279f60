using System.Collections.Generic;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;



namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// RulesetRegistry
    /// </summary>
    public class RulesetRegistry : RegistryBase<RulesetIdentifier, Ruleset>, IRulesetRegistry
    {
        /// <summary>
        /// Gets or sets the sandbox.
        /// </summary>
        /// <value>The sandbox.</value>
        public RuleSandbox Sandbox { get; set; }

        /// <summary>
        /// Adds the specified RLS.
        /// </summary>
        /// <param name="lst">The LST.</param>
        public void Add(RulesetList lst)
        {
            foreach (Ruleset ruleset in lst)
            {
                // A duplicate identifier throws and leaves the rulesets added before it in the
                // registry.
                Dict.Add(ruleset.Identifier, ruleset);
            }
        }


        /// <summary>
        /// Checks if rule is used in others planBehaviors.
        /// </summary>
        /// <param name="referenceCode">The rule reference code.</param>
        /// <param name="ruleContext">The rule context.</param>
        /// <returns>returns true if rule used in others planBehaviors.</returns>
        public bool CheckIfRuleUsedInPlan(string referenceCode, RuleContext ruleContext)
        {
            // Searches the other PlanBehavior rulesets of the same tenant, excluding the ruleset
            // currently being edited, for a reference to the rule.
            bool isUsedPBRule = false;

            // Only the code is compared to exclude the current ruleset, so a same-tenant ruleset
            // with that code and another group code is also excluded.
            IList<Ruleset> pbRules = this.GetAll(rid => rid.Code.IsNotEqualTo(ruleContext.RulesetCode) &&
                rid.RulesetLevel == RulesetLevel.PlanLevel && rid.TenantId.IsEqualTo(ruleContext.TenantId));

            foreach (Ruleset rule in pbRules)
            {
                if (rule.HasReferredRule(referenceCode))
                {
                    isUsedPBRule = true;
                    // The first match is enough to report the rule as used.
                    break;
                }
            }

            return isUsedPBRule;
        }

        /// <summary>
        /// Checks the rule used in others PlanTypes.
        /// </summary>
        /// <param name="referenceCode">The rule reference code.</param>
        /// <param name="ruleContext">The rule context.</param>
        /// <returns>returns true if rule used in others PlanTypes.</returns>
        public bool CheckIfRuleUsedInPlanType(string referenceCode, RuleContext ruleContext)
        {
            // Same search as CheckIfRuleUsedInPlan, but limited to PlanType level rulesets.
            bool isUsedPTRule = false;

            IList<Ruleset> ptRules = this.GetAll(rid => rid.Code.IsNotEqualTo(ruleContext.RulesetCode) &&
                rid.RulesetLevel == RulesetLevel.PlanTypeLevel && rid.TenantId.IsEqualTo(ruleContext.TenantId));

            foreach (Ruleset rule in ptRules)
            {
                if (rule.HasReferredRule(referenceCode))
                {
                    isUsedPTRule = true;
                    break;
                }
            }

            return isUsedPTRule;
        }

        /// <summary>
        /// Checks the rule used in others Clients.
        /// </summary>
        /// <param name="referenceCode">The rule reference code.</param>
        /// <param name="ruleContext">The rule context.</param>
        /// <returns>returns true if rule used in others Clients.</returns>
        public bool CheckIfRuleUsedInClient(string referenceCode, RuleContext ruleContext)
        {
            // The level is not filtered here, so rulesets of every level in the tenant are
            // searched.
            bool isUsedClientRule = false;

            // All same-tenant rulesets except the current code are searched.
            IList<Ruleset> clientRules = this.GetAll(rid => rid.Code.IsNotEqualTo(ruleContext.RulesetCode) &&
                rid.TenantId.IsEqualTo(ruleContext.TenantId));

            foreach (Ruleset rule in clientRules)
            {
                if (rule.HasReferredRule(referenceCode))
                {
                    isUsedClientRule = true;
                    break;
                }
            }

            return isUsedClientRule;
        }
    }
}
