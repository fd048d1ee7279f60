/*
 * Holds a table source's record for data contract and binary serialization. Besides the id,
 * tenant, audit stamps and status shared with the other object sources, it links to a data source
 * by id and can carry that data source and the result columns a report table shows.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Reporting.DataSources.Model
{
    /// <summary>
    /// A table source: a data source's rows shown as a table, with the result columns a report object shows.
    /// </summary>
    [DataContract, Serializable]
    public class TableSource : IObjectSource
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string TenantId { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }

        [DataMember]
        public string UpdatedBy { get; set; }

        [DataMember]
        public DateTime UpdatedOn { get; set; }

        [DataMember]
        public bool Status { get; set; }

        [DataMember]
        public string Identifier { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string DataSourceId { get; set; }

        /// <summary>
        /// This carries a DataSource object beside DataSourceId, and nothing in this type keeps the
        /// two in step.
        /// </summary>
        [DataMember]
        public DataSource DataSourceValues { get; set; }

        /// <summary>
        /// The columns are keyed by string, and the dictionary stays null until a caller assigns
        /// one, because the class has no constructor that creates it.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.Dictionary<string, TableResultColumns> ReportColumns { get; set; }
    }
}
