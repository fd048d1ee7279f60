#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.ViewManagement
{
    /// <summary>
    /// A data view: a form or grid over the fields of a main entity.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DataView
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the data view identifier.
        /// </summary>
        [DataMember]
        public string DataViewID { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the main entity.
        /// </summary>
        [DataMember]
        public string MainEntity { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }
    }
}
