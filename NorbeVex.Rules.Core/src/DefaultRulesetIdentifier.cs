/*
 * Identifies a default ruleset by code, group code, tenant and level, compares two identifiers,
 * and converts to and from RulesetIdentifier. Both conversions carry only Code, GroupCode,
 * TenantId and RulesetLevel, so DBId, CodeDBId and GroupCodeDBId are left null on any identifier
 * built from a RulesetIdentifier.
 */
using System.Text;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class DefaultRulesetIdentifier : IIdentifier<DefaultRulesetIdentifier>
    {
        public string DBId;
        public string Code;
        public string CodeDBId;
        public string GroupCode;
        public string GroupCodeDBId;
        public string TenantId;
        /// <summary>
        /// Applies only when the parameterless constructor is used; the copy constructor overwrites
        /// it.
        /// </summary>
        public RulesetLevel RulesetLevel = RulesetLevel.ClientLevel;

        public DefaultRulesetIdentifier()
        {
        }

        public DefaultRulesetIdentifier(RulesetIdentifier id)
        {
            Code = id.Code;
            GroupCode = id.GroupCode;
            TenantId = id.TenantId;
            RulesetLevel = id.RulesetLevel;
        }

        /// <summary>
        /// Group codes are compared only when at least one side passes the IsInValid check, so two
        /// identifiers whose group codes both fail it can still match; Code and TenantId must
        /// always match, while RulesetLevel and the DB ids are never compared. obj must not be
        /// null.
        /// </summary>
        public bool IsIdentical(DefaultRulesetIdentifier obj)
        {
            if (!obj.GroupCode.IsInValid() || !GroupCode.IsInValid())
            {
                if (obj.GroupCode.IsNotEqualTo(GroupCode))
                {
                    return false;
                }
            }

            if (obj.Code.IsNotEqualTo(Code))
            {
                return false;
            }

            if (obj.TenantId.IsNotEqualTo(TenantId))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Produces one line per field, leaving out the three DB id fields.
        /// </summary>
        public override string ToString()
        {
            StringBuilder msg = new StringBuilder();
            msg.Append("Default Ruleset [");
            msg.AppendFormat("Code = {0}", Code).AppendLine();
            msg.AppendFormat("GroupCode = {0}", GroupCode).AppendLine();
            msg.AppendFormat("TenantId = {0}", TenantId).AppendLine();
            msg.AppendFormat("RulesetLevel = {0}", RulesetLevel).AppendLine();
            msg.Append(" ]");
            return msg.ToString();
        }
        
        public static explicit operator RulesetIdentifier(DefaultRulesetIdentifier fid)
        {
            return new RulesetIdentifier { GroupCode = fid.GroupCode, Code = fid.Code, TenantId = fid.TenantId, RulesetLevel=fid.RulesetLevel };
        }

        public static explicit operator DefaultRulesetIdentifier(RulesetIdentifier fid)
        {
            return new DefaultRulesetIdentifier(fid);
        }

    }
}
