/*
 * Serializable record of one activity linked to a ruleset and tenant, with every property marked
 * as a data member so all of it crosses a DataContract serializer.
 */
using System;
using System.Runtime.Serialization;


using NorbeVex.Rules.Core.DAL;

namespace NorbeVex.Rules.Core
{
    /// <summary>
    /// To hold the RuleActivity details(usefull to show in  UI).
    /// </summary>
    [Serializable]
    [DataContract]
    public class RuleActivityDefinition
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string RulesetCode { get; set; }
        [DataMember]
        public string TenantId { get; set; }
        [DataMember]
        public ActivityType ActivityType { get; set; }
        [DataMember]
        public string AssemblyType { get; set; }
        [DataMember]
        public string ServiceEndpointId { get; set; }
        /// <summary>
        /// Holds XML as plain text; nothing here parses or checks it.
        /// </summary>
        [DataMember]
        public string ServiceOutputXML { get; set; }
        [DataMember]
        public bool IsFixed { get; set; }
        [DataMember]
        public string CreatedBy { get; set; }
        /// <summary>
        /// An unset CreatedOn serializes as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }
        [DataMember]
        public bool Status { get; set; }
    }
}
