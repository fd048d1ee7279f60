/*
 * Holds an image source's record for data contract and binary serialization: its id, name, owning
 * tenant, who created and last updated it and when, and its status flag.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Reporting.DataSources.Model
{
    /// <summary>
    /// An image source: an image a report shows as it is.
    /// </summary>
    [DataContract, Serializable]
    public class ImageSource : IObjectSource
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string TenantId { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// CreatedOn and UpdatedOn are non-nullable DateTime, so a record that never sets them
        /// carries DateTime.MinValue.
        /// </summary>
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
