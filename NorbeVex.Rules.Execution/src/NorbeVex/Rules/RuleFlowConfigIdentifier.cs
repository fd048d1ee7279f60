/*
 * Identifies a rule flow configuration by plan behavior code, ruleset code and ruleset group code,
 * and compares or logs such identifiers. Unlike the level-based ruleset config identifier, it
 * carries no level, so the three codes alone decide whether two identifiers are identical.
 */
using System.Text;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules
{
    public class RuleFlowConfigIdentifier : IIdentifier<RuleFlowConfigIdentifier>
    {

        #region IIdentifier<RuleFlowConfigIdentifier> Members


        /// <summary>
        /// Checks plan behavior first, then ruleset code, then group code, and returns false at the
        /// first difference. A null obj throws NullReferenceException.
        /// </summary>
        public bool IsIdentical(RuleFlowConfigIdentifier obj)
        {
            if (obj.PlanBehaviorCode.IsNotEqualTo(this.PlanBehaviorCode))
                return false;
            if (obj.RulesetCode.IsNotEqualTo(this.RulesetCode))
                return false;
            if (obj.RulesetGroupCode.IsNotEqualTo(this.RulesetGroupCode))
                return false;
            return true;
        }

        #endregion

        #region Public Fields

        /// <summary>
        /// Identifies a Ruleset
        /// </summary>
        public string RulesetCode = string.Empty;

        /// <summary>
        /// Identifies a group of Rulesets
        /// </summary>
        public string RulesetGroupCode = string.Empty;

        /// <summary>
        /// Identifies Plan Behavior
        /// </summary>
        public string PlanBehaviorCode = string.Empty;

        #endregion

        #region Overrides

        public override string ToString()
        {

            StringBuilder sb = new StringBuilder();

            // The first field shares the "Ruleset [" line and each field ends with a line break,
            // so the closing " ]" stands on a line of its own.
            sb.Append("Ruleset [");
            sb.AppendFormat("PlanBehaviorCode = {0}", PlanBehaviorCode).AppendLine();
            sb.AppendFormat("RulesetCode = {0}", RulesetCode).AppendLine();
            sb.AppendFormat("RulesetGroupCode = {0}", RulesetGroupCode).AppendLine();
            sb.Append(" ]");

            return sb.ToString();
        }

        #endregion

    }
}
