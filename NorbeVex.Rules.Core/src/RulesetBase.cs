/*
 * Base for rulesets: a rule list whose setup calls reach only DecisionTable rules and whose
 * queries ask each rule in turn. RulesToPreProcess is a separate list that none of these methods
 * touch.
 */
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    #region RulesetBase
    public class RulesetBase : RuleList, IRuleset
    {
        public RuleList RulesToPreProcess =  new RuleList ();
        #region IRuleset Members

        public void ClearCellTypes()
        {
            foreach (IRule rule in this)
            {
                if (rule is DecisionTable)
                {
                    ((DecisionTable)rule).ClearCellTypes();
                }
            }
        }

        public void Initialise()
        {
            foreach (IRule rule in this)
            {
                if (rule is DecisionTable)
                {
                    ((DecisionTable)rule).Initialise();
                }
            }
        }

        public bool HasVariablesFrom(string source)
        {
            bool IsContained = false;
            foreach (IRule rule in this)
            {
                // With ||, once a rule answers true the remaining rules are not asked, though the
                // loop still runs; an empty ruleset returns false.
                IsContained = IsContained || rule.HasVariablesFrom(source);
            }

            return IsContained;
        }

        public bool HasReferredRule(string referenceCode)
        {
            bool IsContained = false;
            foreach (IRule rule in this)
            {
                // Works like HasVariablesFrom: true when any rule reports the reference code.
                IsContained = IsContained || rule.HasReferredRule(referenceCode);
            }

            return IsContained;
        }

        #endregion
    }
    #endregion
}
