/*
 * Data contract for one chart axis: its identifiers, the field it binds to, a title, an interval,
 * a dependant flag, audit fields and a status flag. ChartDetails holds instances in its
 * ChartsAxisFields dictionary, keyed by a string.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.ChartBuilder.Model
{
    [Serializable]
    [DataContract]
    public class ChartAxisFields
    {
        [DataMember]
        public string AxisId { get; set; }

        [DataMember]
        public string ChartId { get; set; }

        [DataMember]
        public string AxisName { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string Title { get; set; }

        /// <summary>
        /// This is a single-precision float, so fine or very large intervals get rounded; a new
        /// instance starts at 0.
        /// </summary>
        [DataMember]
        public float Interval { get; set; }

        [DataMember]
        public bool IsDependant { get; set; }

        [DataMember]
        public DateTime AddedOn { get; set; }

        [DataMember]
        public string AddedBy { get; set; }

        [DataMember]
        public DateTime UpdatedOn { get; set; }      

        [DataMember]
        public string UpdatedBy { get; set; }

        [DataMember]
        public bool Status { get; set; }
    }
}
