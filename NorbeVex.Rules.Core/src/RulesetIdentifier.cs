/*
 * Identifies a ruleset by code, optional group code and tenant, alongside the database keys for
 * each. IsIdentical compares only the business codes, and ToString writes them out for logs.
 */
using NorbeVex.Rules.Utils;
using System.Runtime.Serialization;
using System.Text;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// Contains the secure code details and primary keys of the ruleset in storage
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
        public RulesetLevel RulesetLevel;

        /// <summary>
        /// Two identifiers match when Code and TenantId match, and GroupCode also matches if either
        /// side has a valid one. The DB ids and RulesetLevel are not compared. Example: Code "X",
        /// tenant "T1" and no group on both sides is identical; giving one side the group "G" makes
        /// them differ.
        /// </summary>
        public bool IsIdentical(RulesetIdentifier obj)
        {
            // compare group
            if (!obj.GroupCode.IsInValid() || !GroupCode.IsInValid())
            {
                if(obj.GroupCode.IsNotEqualTo(GroupCode)) return false;
            }

            // compare code
            if (obj.Code.IsNotEqualTo(Code))
                return false;
            if (obj.TenantId.IsNotEqualTo(TenantId))
                return false;
            return true;
        }

        /// <summary>
        /// Writes Code, GroupCode, TenantId and RulesetLevel on separate lines; the DB ids are left
        /// out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Ruleset [");
            builder.AppendFormat("Code = {0}", this.Code).AppendLine();
            builder.AppendFormat("GroupCode = {0}", this.GroupCode).AppendLine();
            builder.AppendFormat("TenantId = {0}", this.TenantId).AppendLine();
            builder.AppendFormat("RulesetLevel = {0}", this.RulesetLevel).AppendLine();
            builder.Append(" ]");
            return builder.ToString();
        }
    }
}
