/*
 * Data contract for one stored value of a chart property, tied to a chart, tenant and section
 * property, with the property and section objects nested inside.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.ChartBuilder.Model
{
    [Serializable]
    [DataContract]
    public class ChartPropertyValues
    {
        [DataMember]
        public string ChartId { get; set; }

        [DataMember]
        public string SectionPropertyId { get; set; }

        [DataMember]
        public string TenantId { get; set; }

        [DataMember]
        public string PropertyValue { get; set; }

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

        [DataMember]
        public ChartProperty Property { get; set; }

        [DataMember]
        public ChartSections Sections { get; set; }

        /// <summary>
        /// Property and Sections are created up front, so code can reach nested fields without null
        /// checks. This does not hold after data contract deserialization, which skips
        /// constructors.
        /// </summary>
        public ChartPropertyValues()
        {
            this.Property = new ChartProperty();
            this.Sections = new ChartSections();
        }

        /// <summary>
        /// This property has no DataMember attribute, so data contract serialization drops it; only
        /// [Serializable] binary serialization keeps it.
        /// </summary>
        public string PropertyValueId {get;set;}
        /// <summary>
        /// SectionId and PropertyId are stored apart from Sections.SectionId and
        /// Property.PropertyId, and nothing in this class keeps each pair in step.
        /// </summary>
        [DataMember]
        public string SectionId { get; set; }
        [DataMember]
        public string PropertyId { get; set; }
    }
}
