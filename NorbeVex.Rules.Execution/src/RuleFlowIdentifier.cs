/*
 * Identifies a rule flow by its code, group code, tenant and rule set level. Explicit conversions
 * go to and from RulesetIdentifier and to RuleContext, copying those four values field by field.
 */
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using System.Text;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// a class to uniquely identify a ruleset - by code, group, tenantId and RulesetLevel
    /// </summary>
    public class RuleFlowIdentifier : IIdentifier<RuleFlowIdentifier>
    {
        public string Code;
        public string GroupCode;
        public string TenantId;
        public RulesetLevel RulesetLevel;

        public RuleFlowIdentifier()
        {
        }

        public RuleFlowIdentifier(RulesetIdentifier id)
        {
            Code = id.Code;
            GroupCode = id.GroupCode;
            TenantId = id.TenantId;
            RulesetLevel = id.RulesetLevel;
        }

        /// <summary>
        /// All four parts must match. The tenant is compared through IsNotEqualTo and the level by
        /// value. Group code and code go through string.CompareTo, which is culture-sensitive and
        /// needs obj.GroupCode and obj.Code to be non-null.
        /// </summary>
        public bool IsIdentical(RuleFlowIdentifier obj)
        {
            if (obj.TenantId.IsNotEqualTo(TenantId)) return false;
            if (obj.RulesetLevel != RulesetLevel) return false;
            if (obj.GroupCode.CompareTo(GroupCode) != 0) return false;
            if (obj.Code.CompareTo(Code) != 0) return false;

            return true;
        }

        /// <summary>
        /// Example output: "Ruleflow [Code = RS1", then one "Name = value" line for each of the
        /// other fields, closed by " ]".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Ruleflow [");
            sb.AppendFormat("Code = {0}", Code).AppendLine();
            sb.AppendFormat("GroupCode = {0}", GroupCode).AppendLine();
            sb.AppendFormat("TenantId = {0}", TenantId).AppendLine();
            sb.AppendFormat("RulesetLevel = {0}", RulesetLevel).AppendLine();
            sb.Append(" ]");
            return sb.ToString();
        }
        #region Type Conversions

        /// <summary>
        /// GroupCode maps to RuleSetGroupCode and Code to RulesetCode; no other context member is
        /// set.
        /// </summary>
        public static explicit operator RuleContext(RuleFlowIdentifier fid)
        {
            return new RuleContext()
            {
                TenantId = fid.TenantId,
                RulesetLevel = fid.RulesetLevel,
                RuleSetGroupCode = fid.GroupCode,
                RulesetCode = fid.Code
            };
        }

        public static explicit operator RulesetIdentifier(RuleFlowIdentifier fid)
        {
            return new RulesetIdentifier()
            {
                TenantId = fid.TenantId,
                RulesetLevel = fid.RulesetLevel,
                GroupCode = fid.GroupCode,
                Code = fid.Code
            };
        }

        /// <summary>
        /// Delegates to the copying constructor, so converting to RulesetIdentifier and back gives
        /// an identifier with the same four values.
        /// </summary>
        public static explicit operator RuleFlowIdentifier(RulesetIdentifier fid)
        {
            return new RuleFlowIdentifier(fid);
        }

        #endregion
    }
}
