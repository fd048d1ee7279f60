/*
 * Describes a parent-child link between two tables by schema and name, with a type name and the
 * foreign key columns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    [DataContract, Serializable]
    public class TableRelationshipMetaData
    {
        [DataMember]
        public string ParentTableSchema { get; set; }

        [DataMember]
        public string ParentTableName { get; set; }

        [DataMember]
        public string ChildTableSchema { get; set; }

        [DataMember]
        public string ChildTableName { get; set; }

        [DataMember]
        public string TypeName { get; set; }

        /// <summary>
        /// This is a list, so a foreign key over several columns keeps one entry per column.
        /// </summary>
        [DataMember]
        public List<string> FKColumnName { get; set; }
    }
}
