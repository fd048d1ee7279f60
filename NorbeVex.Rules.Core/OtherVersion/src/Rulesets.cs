/*
 * Groups rules into a Ruleset and identifies rulesets for lookup. Ruleset passes metadata,
 * referred-rule and dynamic-column updates on to each rule it holds, and builds logs by visiting
 * its rules in order. RulesetIdentifier decides whether two identifiers match using only the group
 * code, code and tenant. ScreenContext carries the screen's settings and can copy itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using NorbeVex.Rules.Utils;
using System.Text;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// A reusable set of rule which can be easily packaged and unpackaged 
    /// as a single transportable unit.  A Ruleset is then applied
    /// to a given set of data to provide some intelligence in order to
    /// determine the appropriate action(s) to be taken.
    /// </summary>
    public class Ruleset : RulesetBase, ILoggable
    {
        public RulesetIdentifier Identifier = new RulesetIdentifier();
        public FetchedRulesetLevel FetchedRulesetLevel;

        /// <summary>
        /// Each rule refreshes its own metadata. A wrapper rule passes the call on to the rule it
        /// holds.
        /// </summary>
        public void UpdateMetaDataFromContents()
        {
            foreach (IRule rulesetRule in this)
            {
                rulesetRule.UpdateMetaDataFromContents();
            }
        }

        /// <summary>
        /// Lets each rule swap in the updated named rule when its reference code matches.
        /// </summary>
        public void UpdateReferredRule(INamedRule namedrule)
        {
            foreach (IRule rulesetRule in this)
            {
                rulesetRule.UpdateReferredRule(namedrule);
            }
        }

        public void UpdateDynamicColumns(Variable var){
            foreach (IRule rulesetRule in this)
            {
                // Only decision-table rules take part. Other rule kinds are skipped silently.
                if (rulesetRule is IDecisionTableRule)
                {
                    ((IDecisionTableRule) rulesetRule).UpdateDynamicColumns(var);
                }
            }
        }

        public string ToHtmlLogString()
        {
            StringBuilder log = new StringBuilder();
            log.AppendFormat("Identifier : {0} <br/>", Identifier.ToString());
            // The Identifier and level come first, then one "Rule :" entry per rule in enumeration
            // order.
            log.AppendFormat("FetchedRulesetLevel : {0} <br/>", FetchedRulesetLevel.ToString());
            foreach (IRule rule in this)
            {
                log.AppendFormat("Rule : {0} <br/>", rule.ToHtmlLogString());
            }
            return log.ToString();
        }

        public string ToLogString()
        {
            StringBuilder log = new StringBuilder();
            log.AppendFormat("Identifier : {0} ", Identifier.ToString()).AppendLine();
            log.AppendFormat("FetchedRulesetLevel : {0} ", FetchedRulesetLevel.ToString()).AppendLine();
            foreach (IRule rule in this)
            {
                log.AppendFormat("Rule : {0} ", rule.ToLogString()).AppendLine();
            }
            return log.ToString();
        }
    }

    /// <summary>
    /// Metadata to lookup a ruleset
    /// </summary>
    [DataContract]
    public class RulesetIdentifier : IIdentifier<RulesetIdentifier>
    {
        [DataMember]
        public string DBId;

        [DataMember]
        public string Code;

        [DataMember]
        public string CodeDBId;

        [DataMember]
        public string GroupCode;

        [DataMember]
        public string GroupCodeDBId;

        [DataMember]
        public string TenantId;

        [DataMember]
        public RulesetLevel RulesetLevel = RulesetLevel.ClientLevel;

        /// <summary>
        /// Two identifiers match when Code and TenantId are equal and GroupCode is equal or invalid
        /// on both sides. For example, codes "R1" with tenant "T" and no group on either side
        /// match. The DBId fields and RulesetLevel are not compared.
        /// </summary>
        public bool IsIdentical(RulesetIdentifier obj)
        {
            // Both group codes being invalid counts as a group match. This empty branch lets
            // control fall through to the Code check.
            if (obj.GroupCode.IsInValid() && GroupCode.IsInValid())
            {
            }
            else if (obj.GroupCode.IsNotEqualTo(GroupCode))
                return false;

            if (obj.Code.IsNotEqualTo(Code))
                return false;
            else if (obj.TenantId.IsNotEqualTo(TenantId))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Each field ends its own line, and the closing " ]" follows the last line break.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Ruleset [");
            sb.AppendFormat("Code = {0}", Code).AppendLine();
            sb.AppendFormat("GroupCode = {0}", GroupCode).AppendLine();
            sb.AppendFormat("TenantId = {0}", TenantId).AppendLine();
            sb.AppendFormat("RulesetLevel = {0}", RulesetLevel).AppendLine();
            sb.Append(" ]");
            return sb.ToString();
        }
    }

    public class RulesetList : List<Ruleset>
    {
        /// <summary>
        /// Returns the first ruleset the filter accepts, or null when none does or the list is
        /// empty.
        /// </summary>
        public Ruleset Get(Func<Ruleset, bool> filter)
        {
            Ruleset ruleset = this.Where(x => filter(x)).FirstOrDefault();
            return ruleset;
        }
    }

    public class RulesetIdentifierList : List<RulesetIdentifier>
    {

    }

    /// <summary>
    /// Context of use of the rule by the application
    /// Used by the as wells as template to add additional logic in appropriate places
    /// </summary>
    [DataContract]
    public class ScreenContext
    {
        [DataMember]
        public string ScreenName;

        [DataMember]
        public ScreenType ScreenType;

        [DataMember]
        public bool IsAddMode;

        [DataMember]
        public bool IsNamedRule;

        [DataMember]
        public bool IsTransposedScreen;

        [DataMember]
        public RuleContext RuleContext = new RuleContext();

        /// <summary>
        /// RuleContext is not copied by reference: the copy takes the result of
        /// RuleContext.Clone(). A null RuleContext therefore makes Clone throw.
        /// </summary>
        public ScreenContext Clone()
        {
            return new ScreenContext
            {
                ScreenName = ScreenName,
                ScreenType = ScreenType,
                IsAddMode = IsAddMode,
                IsNamedRule = IsNamedRule,
                IsTransposedScreen = IsTransposedScreen,

                RuleContext = RuleContext.Clone()
            };
        }
    }
}
