/*
 * Carries a query-builder grid request. Its paging, search and sorting values use the legacy
 * jQuery DataTables parameter names. It also carries the query's id, name, description,
 * definition, primary entity alias and type.
 */
using System;
using System.Runtime.Serialization;
using NorbeVex.Library;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    [DataContract, Serializable]
    public class QueryBuilderSearchCondition : IJQueryDataTableParamModel
    {
        [DataMember]
        public Int32 sEcho { get; set; }

        [DataMember]
        public String sSearch { get; set; }

        /// <summary>
        /// Paging values are nullable, so an absent length or start stays null, distinct from an
        /// explicit 0.
        /// </summary>
        [DataMember]
        public Nullable<Int32> iDisplayLength { get; set; }

        [DataMember]
        public Nullable<Int32> iDisplayStart { get; set; }

        [DataMember]
        public Int32 iColumns { get; set; }

        [DataMember]
        public Int32 iSortingCols { get; set; }

        [DataMember]
        public string sColumns { get; set; }

        [DataMember]
        public string queryId { get; set; }

        [DataMember]
        public string queryName { get; set; }

        [DataMember]
        public string queryDescription { get; set; }
        
        [DataMember]
        public QueryInfo queryInfo { get; set; }

        [DataMember]
        public string primaryEntityAlias { get; set; }

        [DataMember]
        public QueryTypes queryType { get; set; }
    }
}
