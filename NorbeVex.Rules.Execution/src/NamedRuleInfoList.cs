/*
 * Pairs a NamedRule with the ruleset code, group code, tenant and level it belongs to, and renders
 * it for logs as text or HTML. Identity compares only those four ruleset fields. Two infos that
 * hold different named rules in the same ruleset therefore count as identical. NamedRuleInfoList
 * gathers these infos and strips them back to a plain list of named rules.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// NamedRuleInfo
    /// </summary>
    public class NamedRuleInfo : IIdentifier<NamedRuleInfo>, ILoggable
    {
        /// <summary>
        /// The ruleset code
        /// </summary>
        public string RulesetCode = String.Empty;

        /// <summary>
        /// The ruleset group code
        /// </summary>
        public string RulesetGroupCode = String.Empty;

        /// <summary>
        /// The tenant ID
        /// </summary>
        public string TenantId = String.Empty;

        /// <summary>
        /// The ruleset level
        /// </summary>
        public RulesetLevel RulesetLevel;

        /// <summary>
        /// The named rule
        /// </summary>
        public NamedRule NamedRule;

        #region IIdentifier<NamedRuleInfo> Members
        /// <summary>
        /// Determines whether is identical.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>true/false</returns>
        public bool IsIdentical(NamedRuleInfo obj)
        {
            // The checks run in order and return false at the first field that differs. The
            // NamedRule itself is never compared.
            if (RulesetCode.IsNotEqualTo(obj.RulesetCode))
            {
                return false;
            }

            if (RulesetGroupCode.IsNotEqualTo(obj.RulesetGroupCode))
            {
                return false;
            }

            if (TenantId.IsNotEqualTo(obj.TenantId))
            {
                return false;
            }

            // RulesetLevel is an enum and is compared by value, while the string fields above go
            // through the IsNotEqualTo extension.
            if (RulesetLevel != obj.RulesetLevel)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region ILoggable Members
        /// <summary>
        /// Converts to logstring
        /// </summary>
        /// <returns>Log string</returns>
        public string ToLogString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("EligibilityGroupInfo [");
            // NamedRule must be set before logging, because both log methods read its Name and
            // OutputField directly.
            sb.AppendFormat("Name = {0}", NamedRule.Name).AppendLine();
            sb.AppendFormat("OutputField = {0}", NamedRule.OutputField).AppendLine();
            sb.AppendFormat("Ruleset Code = {0}", RulesetCode).AppendLine();
            sb.AppendFormat("Ruleset GroupCode = {0}", RulesetGroupCode).AppendLine();
            sb.AppendFormat("TenantId = {0}", TenantId).AppendLine();
            sb.AppendFormat("RulesetLevel = {0}", RulesetLevel).AppendLine();
            sb.Append(" ]");
            return sb.ToString();
        }

        /// <summary>
        /// Converts to log string as html
        /// </summary>
        /// <returns>Log string</returns>
        public string ToHtmlLogString()
        {
            StringBuilder sb = new StringBuilder();
            // Each field ends with a <br/> tag in place of a newline, so the fields break onto
            // separate lines when the string is shown as HTML.
            sb.AppendFormat("Name = {0} <br/>", NamedRule.Name);
            sb.AppendFormat("OutputField = {0} <br/>", NamedRule.OutputField);
            sb.AppendFormat("Ruleset Code = {0} <br/>", RulesetCode);
            sb.AppendFormat("Ruleset GroupCode = {0} <br/>", RulesetGroupCode);
            sb.AppendFormat("TenantId = {0} <br/>", TenantId);
            sb.AppendFormat("RulesetLevel = {0} <br/>", RulesetLevel);
            return sb.ToString();
        }
        #endregion
    }

    /// <summary>
    /// NamedRuleInfoList
    /// </summary>
    public class NamedRuleInfoList : List<NamedRuleInfo>
    {
        /// <summary>
        /// To groups
        /// </summary>
        /// <returns></returns>
        public NamedRuleList ToGroups()
        {
            NamedRuleList lst = new NamedRuleList();

            // Order is kept and each info gives exactly one entry, including a null NamedRule. The
            // ruleset code, group, tenant and level are dropped.
            foreach (NamedRuleInfo info in this)
            {
                lst.Add(info.NamedRule);
            }

            return lst;
        }
    }
}
