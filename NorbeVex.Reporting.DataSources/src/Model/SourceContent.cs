using System;
using System.Runtime.Serialization;

namespace NorbeVex.Reporting.DataSources.Model
{
    /// <summary>
    /// The stored content of a data source: a query id, or SQL text or a stored procedure with its parameters (SourceContentViewModel, serialized).
    /// </summary>
    [DataContract, Serializable]
    public class SourceContent
    {
        [DataMember]
        public string ContentId { get; set; }

        [DataMember]
        public string Content { get; set; }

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
    }
}
