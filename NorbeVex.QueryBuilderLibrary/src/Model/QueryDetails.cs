/*
 * Represents a stored query record: name, description, tenant, definition, global flag, type,
 * audit fields, a Status flag and render mode.
 */
using System;
using NorbeVex.Model;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    [EntityIdentifier(Name = "QueryDetails")]
    [EntityDescriptor(SchemaTableName = "Query", PrimaryKeyName = "Query_Id", Privileges = "AddQuery,DeleteQuery,EditQuery,ExcuteQuery,ViewQuery", IsExtensible = false, SchemaTableConnectionStringName = "ApplicationConnectionString")]
    [DataContract,Serializable]
    public class QueryDetails : BaseEntity
    {
        [DataMember]
        public string Name { get; set; } 

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// The definition is held twice, as the XmlQueryInfo string and as the QueryInfo object,
        /// and this class does not keep them in step.
        /// </summary>
        [DataMember]
        public string XmlQueryInfo { get; set; }

        [DataMember]
        public QueryInfo QueryInfo { get; set; }

        [DataMember]
        public bool IsGlobal { get; set; }

        [DataMember]
        public QueryTypes QueryType { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public DateTime UpdatedOn { get; set; }

        [DataMember]
        public string UpdatedBy { get; set; }

        [DataMember]
        public bool Status { get; set; }

        [DataMember]
        public QueryRenderMode RenderMode { get; set; }
    }
}
