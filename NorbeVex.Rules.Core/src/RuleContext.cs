/*
 * Describes, in serializable form, the ruleset a rule works against: code, group code, tenant, DB
 * ids, level and a FetchContext. Clone copies every member and gives the copy its own
 * FetchContext.
 */
using System.Runtime.Serialization;

namespace NorbeVex.Rules.Core
{
    using System.Xml.Serialization;

    [DataContract]
    public class RuleContext
    {
        [DataMember]
        public string RulesetCode { get; set; }

        /// <summary>
        /// Stays null until the setter is first called.
        /// </summary>
        string ruleSetGroupCode = null;
        [DataMember]
        public string RuleSetGroupCode
        {
            get
            {
                return ruleSetGroupCode;
            }
            set
            {
                // A null value re-enters the setter with string.Empty, so after any assignment the
                // getter never returns null.
                if (value == null)
                {
                    RuleSetGroupCode = string.Empty;
                    return;
                }
                ruleSetGroupCode = value;
            }
        }

        /// <summary>
        /// Creates FetchContext up front because Clone calls FetchContext.Clone and needs it to be
        /// non-null.
        /// </summary>
        public RuleContext()
        {
            FetchContext = new FetchContext();
        }

        [DataMember]
        public string TenantId { get; set; }
        [DataMember]
        public string DBId { get; set; }
        [DataMember]
        public string CodeDBId { get; set; }
        [DataMember]
        public string GroupCodeDBId { get; set; }
        [DataMember]
        public RulesetLevel RulesetLevel { get; set; }
        [DataMember]
        public FetchContext FetchContext { get; set; }

        /// <summary>
        /// RuleSetGroupCode passes through its setter, so a source whose group code was never set
        /// (null) yields a copy with an empty string.
        /// </summary>
        public RuleContext Clone()
        {
            return new RuleContext { TenantId = TenantId, RulesetCode = RulesetCode, RuleSetGroupCode = RuleSetGroupCode, DBId = DBId, CodeDBId = CodeDBId, GroupCodeDBId = GroupCodeDBId, RulesetLevel = RulesetLevel, FetchContext = FetchContext.Clone() };
        }
    }
}
