/*
 * Describes one computed column of a query: an expression string with its alias, position and SQL
 * type, plus the fields the expression reads.
 */
using System;
using System.Collections.Generic;
using NorbeVex.ExpressionBuilder.ViewModels;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    [DataContract,Serializable]
    public class ExpressionColumnInfo
    {
        [DataMember]
        public string ColumnId { get; set; }

        [DataMember]
        public string Expression { get; set; }

        [DataMember]
        public string Alias { get; set; }

        [DataMember]
        public int Ordinal { get; set; }

        /// <summary>
        /// An unset DataType holds the enum's zero value, SqlDbType.BigInt.
        /// </summary>
        [DataMember]
        public System.Data.SqlDbType DataType { get; set; }

        [DataMember]
        public List<NorbeVex.Model.Reporting.EntityFieldInfo> ExpressionFields { get; set; }
    }
}
