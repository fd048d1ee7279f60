/*
 * Collections and context objects for rulesets. RulesetBase is a list of rules that forwards
 * ClearCellTypes and Initialise to every DecisionTable it holds. It answers HasVariablesFrom and
 * HasReferredRule by asking its rules until one says yes. RuleContext and FetchContext are
 * data-contract objects that carry the identifiers of a ruleset and of the fetch that loads it,
 * and RuleContext.Clone copies them, giving the copy its own FetchContext.
 */
using System.Collections.Generic;
using NorbeVex.Rules.Utils;
using System.Runtime.Serialization;

namespace NorbeVex.Rules.Core
{
    public class RuleList : List<IRule>
    {
    }

    public class RulesetBase : RuleList, IRuleset
    {
        public RuleList RulesToPreProcess = new RuleList();

        public void ClearCellTypes()
        {
            // Only DecisionTable rules take part; rules of other types are left as they are.
            foreach (var rule in this)
            {
                if (rule is DecisionTable)
                    ((DecisionTable)rule).ClearCellTypes();
            }
        }

        public void Initialise()
        {
            foreach (var rule in this)
            {
                if (rule is DecisionTable)
                    ((DecisionTable)rule).Initialise();
            }
        }

        public bool HasVariablesFrom(string source)
        {
            bool hasVariables = false;
            foreach (var rule in this)
            {
                // Because || short-circuits, rules after the first match are not asked; an empty
                // ruleset gives false.
                hasVariables = hasVariables || rule.HasVariablesFrom(source);
            }
            return hasVariables;
        }

        public bool HasReferredRule(string referenceCode)
        {
            bool hasRuleReference = false;
            foreach (var rule in this)
            {
                // This works the same way as HasVariablesFrom: it stops asking once a rule reports
                // the reference, and returns false for an empty ruleset.
                hasRuleReference = hasRuleReference || rule.HasReferredRule(referenceCode);
            }
            return hasRuleReference;
        }
    }

    public class DynamicRuleset : RulesetBase
    { }

    public class RuleSetList : List<IRuleset>
    {
    }

    [DataContract()]
    public class FetchContext
    {
        [DataMember()]
        public string UserId;

        [DataMember()]
        public string EventWindowId;

        public FetchContext Clone()
        {
            return new FetchContext
            {
                EventWindowId = this.EventWindowId,
                UserId = this.UserId,
            };
        }
    }

    [DataContract()]
    public class RuleContext
    {
        private string ruleSetGroupCode;

        [DataMember()]
        public string RulesetCode { get; set; }
        [DataMember()]
        public string RuleSetGroupCode
        {
            get
            {
                return ruleSetGroupCode;
            }
            set
            {
                // A null assignment is stored as an empty string. The getter still returns null if
                // the property was never assigned, because the field starts out null.
                if (value == null)
                    ruleSetGroupCode = string.Empty;
                else
                    ruleSetGroupCode = value;
            }
        }

        public RuleContext()
        {
            // Clone calls FetchContext.Clone, so a FetchContext is created here for every new
            // context.
            this.FetchContext = new FetchContext();
        }

        [DataMember()]
        public string TenantId { get; set; }
        [DataMember()]
        public string DBId { get; set; }
        [DataMember()]
        public string CodeDBId { get; set; }
        [DataMember()]
        public string GroupCodeDBId { get; set; }
        [DataMember()]
        public RulesetLevel RulesetLevel { get; set; }

        [DataMember()]
        public FetchContext FetchContext { get; set; }

        public RuleContext Clone()
        {
            // All string identifiers and RulesetLevel are copied value by value. The group code
            // passes through the setter again, so a never-set null becomes an empty string in the
            // copy.
            return new RuleContext
            {
                TenantId = TenantId,
                RulesetCode = RulesetCode,
                RuleSetGroupCode = RuleSetGroupCode,
                DBId = DBId,
                CodeDBId = CodeDBId,
                GroupCodeDBId = GroupCodeDBId,
                RulesetLevel = this.RulesetLevel,
                FetchContext = this.FetchContext.Clone()
            };
        }
    }    
}
