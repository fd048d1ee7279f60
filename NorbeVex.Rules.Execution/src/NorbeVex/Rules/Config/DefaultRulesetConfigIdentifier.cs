/*
 * Describes a ruleset configuration by code, group code and level, and lets two such descriptions
 * be compared or logged. IsIdentical checks the fields in a fixed order and stops at the first
 * mismatch, while ToString renders all three for diagnostics.
 */
using System.Text;
using NorbeVex.Rules.Utils;
using NorbeVex.Rules.Core;

namespace NorbeVex.Rules.Config
{
    public class DefaultRulesetConfigIdentifier : IIdentifier<DefaultRulesetConfigIdentifier>
    {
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
        /// Identifies a Ruleset Level
        /// </summary>
        public RulesetLevel RulesetLevel;
        #endregion

        #region Overrides
        /// <summary>
        /// Two identifiers are equal only when code, group code and level all match. A null obj
        /// throws NullReferenceException when obj.RulesetCode is read.
        /// </summary>
        public virtual bool IsIdentical(DefaultRulesetConfigIdentifier obj)
        {
            if (obj.RulesetCode.IsNotEqualTo(this.RulesetCode))
                return false;
            if (obj.RulesetGroupCode.IsNotEqualTo(this.RulesetGroupCode))
                return false;
            if (obj.RulesetLevel != this.RulesetLevel)
                return false;

            return true;
        }

        public override string ToString()
        {

            StringBuilder sb = new StringBuilder();

            // For code A, group G and level L, the text is "Ruleset [RulesetCode = A" followed by
            // lines for G and L, with " ]" on a line of its own.
            sb.Append("Ruleset [");

            sb.AppendFormat("RulesetCode = {0}", RulesetCode).AppendLine();
            sb.AppendFormat("RulesetGroupCode = {0}", RulesetGroupCode).AppendLine();
            sb.AppendFormat("RulesetLevel = {0}", RulesetLevel).AppendLine();
            sb.Append(" ]");

            return sb.ToString();
        }

        #endregion
    }
}
