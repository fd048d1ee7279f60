using System;
using System.Runtime.Serialization;

namespace NorbeVex.ReportBuilder.Model
{
    /// <summary>
    /// Report Object Type Class
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReportObjectType
    {
        /// <summary>
        /// Gets or sets Type Id
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets Type Name
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Updated by
        /// </summary>
        [DataMember]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets Updated on
        /// </summary>
        [DataMember]
        public DateTime UpdatedOn { get; set; }

        /// <summary>
        /// Gets or sets if entity is deleted. 
        /// The entity is not actually deleted but a flag is set so other entities do not refer to it.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets creation time
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets created by
        /// </summary> 
        [DataMember]
        public string CreatedBy { get; set; }
    }
}
