#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.ViewManagement
{
    /// <summary>
    /// The look of the views of a tenant.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ViewMetaData
    {
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the theme.
        /// </summary>
        [DataMember]
        public string Theme { get; set; }

        /// <summary>
        /// Gets or sets the logo.
        /// </summary>
        [DataMember]
        public string Logo { get; set; }
    }
}
