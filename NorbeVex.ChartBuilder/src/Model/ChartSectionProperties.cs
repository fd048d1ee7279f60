/*
 * Data contract that links one chart property to one chart section for a tenant, with audit fields
 * and a status flag.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.ChartBuilder.Model
{
    [Serializable]
    [DataContract]
    public class ChartSectionProperties
    {
        [DataMember]
        public string SectionPropertyId { get; set; }
        
        /// <summary>
        /// Holds a single ChartProperty despite the plural name. With no constructor here,
        /// Properties and Section both start null.
        /// </summary>
        [DataMember]
        public ChartProperty Properties { get; set; }

        [DataMember]
        public ChartSections Section { get; set; }

        [DataMember]
        public string TenantId { get; set; }

        [DataMember]
        public string AddedBy { get; set; }

        [DataMember]
        public DateTime AddedOn { get; set; }

        [DataMember]
        public string UpdatedBy { get; set; }

        [DataMember]
        public DateTime UpdatedOn { get; set; }

        [DataMember]
        public bool Status { get; set; }
    }
}
