/*
 * Carries rule search filters (rule id, tenant, category, name, screen type and ruleset code) as
 * data-contract strings, with no logic of its own.
 */
using System.Runtime.Serialization;

using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// RuleSearchCondition encapsulates parameters to search rules.
    /// </summary>
    [DataContract]
    public class RuleSearchCondition
    {
        [DataMember]
        public string RuleId {get;set;}
        [DataMember]
        public string TenantId { get; set; }
        [DataMember]
        public string Category { get; set; }
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// Unlike in RuleSetMetadata, screen type is a plain string here.
        /// </summary>
        [DataMember]
        public string ScreenType {get;set;}        
        [DataMember]
        public string RulesetCode { get; set; }
    }
}
