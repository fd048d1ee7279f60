/*
 * Carries the description of one entity field as flat strings. These cover where the field lives
 * (schema, table, column and mapped column), its type, its current value and its display names.
 * For fields that point elsewhere, they also name the pick list, table, entity and column it
 * references. Every member is marked DataMember, so the whole record travels through DataContract
 * serialization.
 */
using System;
using System.Data.SqlClient;
using System.Xml.Serialization;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.DAL;
using NorbeVex.Model;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.ServiceContracts.TenantManagement;
using NorbeVex.ServiceContracts.DataManagement;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    [DataContract, Serializable]
    public class EntityFieldDetails
    {
        [DataMember]
        public string SchemaName { get; set; }

        [DataMember]
        public string SchemaTableName { get; set; }

        [DataMember]
        public string EntityIdentifier { get; set; }

        [DataMember]
        public string FieldIdentifier { get; set; }

        [DataMember]
        public string TableName { get; set; }

        [DataMember]
        public string ColumnName
        {
            // The expanded accessor form behaves exactly like the one-line auto-properties around
            // it.
            get;
            set;
        }
       
        [DataMember]
        public string MappedColumnName { get; set; }

        /// <summary>
        /// DataType is free text here, unlike the SqlDbType enum in ExpressionColumnInfo, so
        /// nothing checks its value.
        /// </summary>
        [DataMember]
        public string DataType { get; set; }

        [DataMember]
        public string ColumnValue { get; set; }
       
        /// <summary>
        /// The Reference members stay null unless a caller fills them, and nothing in this class
        /// ties them to ColumnName.
        /// </summary>
        [DataMember]
        public string ReferencePickListName { get; set; }

        [DataMember]
        public string ReferencePickListId { get; set; }

        [DataMember]
        public string ReferenceTableName { get; set; }

        [DataMember]
        public string ReferenceSchemaTableName { get; set; }

        [DataMember]
        public string ReferenceEntityName { get; set; }

        [DataMember]
        public string ReferenceColumnName { get; set; }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string ColumnId { get; set; }

        [DataMember]
        public string DisplayColumnName { get; set; }

        [DataMember]
        public string TenantColumnName { get; set; }

        [DataMember()]
        public string StatusColumnName { get; set; }
    }
}
