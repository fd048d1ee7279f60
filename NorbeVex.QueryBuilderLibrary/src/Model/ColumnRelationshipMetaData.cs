/*
 * Describes one pairing of a primary column with a foreign column between two tables. Each side
 * carries its schema, table, column, data type and display name. Only members marked DataMember
 * travel through DataContract serialization, and Serializable lets the type also pass through
 * runtime binary serialization.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    [DataContract, Serializable]
    public class ColumnRelationshipMetaData
    {
        [DataMember]
        public string PrimarySchemaName { get; set; }

        [DataMember]
        public string PrimaryTableName { get; set; }

        [DataMember]
        public string PrimaryColumnName { get; set; }

        [DataMember]
        public string PrimaryColumnDataType { get; set; }

        [DataMember]
        public string PrimaryColumnDisplayName { get; set; }

        [DataMember]
        public string ForeignKeySchemaName { get; set; }

        [DataMember]
        public string ForeignKeyTableName { get; set; }

        [DataMember]
        public string ForeignColumnName { get; set; }

        [DataMember]
        public string ForeignColumnDataType { get; set; }

        [DataMember]
        public string ForeignColumnDisplayName { get; set; }

        /// <summary>
        /// OuterJoin is false unless a caller sets it.
        /// </summary>
        [DataMember]
        public bool OuterJoin { get; set; }
    }
}
