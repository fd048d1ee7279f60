/*
 * Holds the settings for one audit field: the table, entity and column it references, the column
 * and name shown for it, the tenant column and the referenced table's schema.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    /// <summary>
    /// Both attributes are set so the class works with runtime serialization and with the
    /// data-contract serializer.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AuditFields
    {
        [DataMember]
        public string FieldId { get; set; }
        
        [DataMember]
        public string ReferenceTable { get; set; }
        
        [DataMember]
        public string ReferenceEntity { get; set; }
        
        [DataMember]
        public string ReferenceColumn { get; set; }
        
        [DataMember]
        public string DisplayColumn { get; set; }
        
        [DataMember]
        public string DisplayName { get; set; }
        
        [DataMember]
        public string TenantColumnName { get; set; }
        
        [DataMember]
        public string ReferenceTableSchemaName { get; set; }
    }
}
