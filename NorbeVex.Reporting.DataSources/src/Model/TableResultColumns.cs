/*
 * Holds one saved column setting that ties a table source's result column, by name, to a report
 * object, with the label and position shown there. Every property is a data member, so all of them
 * travel through data-contract serialization.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Reporting.DataSources.Model
{
    /// <summary>
    /// A result column of a table source as a report object shows it: its display name and position.
    /// </summary>
    [DataContract, Serializable]
    public class TableResultColumns
    {
        [DataMember]
        public string ColumnsId { get; set; }

        [DataMember]
        public string TenantId { get; set; }

        [DataMember]
        public string TableSourceId { get; set; }

        [DataMember]
        public string ReportObjectId { get; set; }

        [DataMember]
        public string Column { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Nullable, so a column can be stored with no position at all.
        /// </summary>
        [DataMember]
        public int? Ordinal { get; set; }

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
