/*
 * Serializable description of one ruleset for a tenant, covering code, name, screen type,
 * category, audit fields and status, with every property marked as a data member.
 */
using System;
using System.Runtime.Serialization;


namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// This class defines the ruleset metadata.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RuleSetMetadata
    {
        [DataMember]
        public string Id { get; set; } 
        [DataMember]
        public string TenantId { get; set; }
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string Name { get; set; }    
        /// <summary>
        /// Typed as ScreenType here, whereas RuleSearchCondition carries screen type as a string.
        /// </summary>
        [DataMember]
        public ScreenType ScreenType { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string Category { get; set; }
        [DataMember]
        public bool IsFixed { get; set; }            
        [DataMember]
        public string CreatedBy { get; set; }
        /// <summary>
        /// Unset audit dates serialize as DateTime.MinValue, the DateTime default.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }
        [DataMember]
        public string UpdatedBy { get; set; }
        [DataMember]
        public DateTime UpdatedOn { get; set; }        
        [DataMember]
        public bool Status { get; set; }
    }
}
