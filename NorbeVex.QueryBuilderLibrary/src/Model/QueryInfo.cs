/*
 * Holds a full query definition: selected fields with aggregates, grouping, ordering and filters.
 * It also names the primary entity with its alias and the related parent and child entities.
 * Free-text where and filter clauses sit alongside computed expression columns and per-field
 * privileges.
 */
using System;
using System.Collections.Generic;
using NorbeVex.ExpressionBuilder.ViewModels;
using NorbeVex.Library;
using NorbeVex.Model.DataManagement;
using NorbeVex.Model.Reporting;
using NorbeVex.Model;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    [DataContract,Serializable]
    public class QueryInfo
    {
        [DataMember]
        public List<SelectClauseModel> SelectClauseFields { get; set; }

        [DataMember]
        public List<NorbeVex.Model.Reporting.EntityFieldInfo> GroupClauseFields { get; set; }

        [DataMember]
        public List<OrderByClauseModel> OrderClauseFields { get; set; }

        [DataMember]
        public List<FilterClauseModel> FilterClauseFields { get; set; }

        [DataMember]
        public string ModuleId { get; set; }

        [DataMember]
        public string PrimaryEntityIdentifier { get; set; }

        [DataMember]
        public string PrimaryEntityAlias { get; set; }

        /// <summary>
        /// Parent and child identifiers are arrays with no default, so they are null until
        /// assigned.
        /// </summary>
        [DataMember]
        public string[] ParentEntityIdentifiers { get; set; }

        [DataMember]
        public string[] ChildEntityIdentifiers { get; set; }

        [DataMember]
        public string WhereCondition { get; set; }

        [DataMember]
        public string FreeFlowFilterClause { get; set; }

        [DataMember]
        public List<ExpressionColumnInfo> ExpressionColumns { get; set; }

        [DataMember]
        public List<NorbeVex.Model.Reporting.EntityFieldInfo> ExpressionFields { get; set; }

        /// <summary>
        /// Keys are unique, so each key holds exactly one list of privilege names.
        /// </summary>
        [DataMember]
        public Dictionary<string, List<string>> FieldPrivileges { get; set; }

        [DataMember]
        public List<NorbeVex.ExpressionBuilder.ViewModels.Expression> Expressions { get; set; }

        /// <summary>
        /// Only Expressions, ExpressionColumns and ExpressionFields start as empty lists, and the
        /// other lists stay null. DataContract and binary deserialization skip constructors, so
        /// these three can also be null when a payload omits them.
        /// </summary>
        public QueryInfo ()
        {
            Expressions = new List<NorbeVex.ExpressionBuilder.ViewModels.Expression>();
            ExpressionColumns = new List<ExpressionColumnInfo>();
            ExpressionFields = new List<NorbeVex.Model.Reporting.EntityFieldInfo>();
        }   
    }
}
