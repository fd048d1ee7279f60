/*
 * Data contract for a single named chart property, with audit fields and a status flag;
 * ChartPropertyValues and ChartSectionProperties each embed one.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.ChartBuilder.Model
{
    [Serializable]
    [DataContract]
    public class ChartProperty
    {
        [DataMember]
        public string PropertyId { get; set; }

        [DataMember]
        public string PropertyName { get; set; }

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
