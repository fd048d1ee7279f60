/*
 * Data contract for a named chart section, with audit fields and a status flag;
 * ChartPropertyValues and ChartSectionProperties each refer to one.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.ChartBuilder.Model
{
    [Serializable]
    [DataContract]
    public class ChartSections
    {
        [DataMember]
        public string SectionId { get; set; }

        [DataMember]
        public string SectionName { get; set; }
        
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
