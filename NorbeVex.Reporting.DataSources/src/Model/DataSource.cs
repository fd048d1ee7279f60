/*
 * Carries one data source between services and storage. It implements IObjectSource, the type the
 * source services return, and is marked for both data-contract and binary serialization.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Reporting.DataSources.Model
{
    /// <summary>
    /// A data source: a built-in query, SQL text or a stored procedure (SourceTypeId, DataSourceConstants), its content in DataSourceContent.
    /// </summary>
    [DataContract, Serializable]
    public class DataSource : IObjectSource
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
        public string SourceTypeId { get; set; }

        /// <summary>
        /// SourceContentId and DataSourceContent are set separately; nothing here keeps them
        /// pointing at the same content.
        /// </summary>
        [DataMember]
        public string SourceContentId { get; set; }

        [DataMember]
        public SourceContent DataSourceContent { get; set; }
    }
}
