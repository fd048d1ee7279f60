#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.ViewManagement
{
    /// <summary>
    /// Metadata of a data view: the view, its fields and its features.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DataViewMetaData
    {
        /// <summary>
        /// Gets or sets the data view.
        /// </summary>
        [DataMember]
        public DataView DataView { get; set; }

        /// <summary>
        /// Gets or sets the data view name.
        /// </summary>
        [DataMember]
        public string DataViewName { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the fields of the view, keyed by field id.
        /// </summary>
        [DataMember]
        public Dictionary<string, DataViewFieldMetaData> AvailableFields { get; set; }

        /// <summary>
        /// Gets or sets the features that have access to the view.
        /// </summary>
        [DataMember]
        public IList<string> Features { get; set; }
    }
}
