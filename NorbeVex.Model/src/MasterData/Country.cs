#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.MasterData
{
    /// <summary>
    /// A country.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Country
    {
        /// <summary>
        /// Gets or sets the country id.
        /// </summary>
        [DataMember]
        public string CountryId { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        [DataMember]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        [DataMember]
        public DateTime UpdatedOn { get; set; }
    }
}
