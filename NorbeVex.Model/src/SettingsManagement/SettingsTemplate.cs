#region Namespace

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.SettingsManagement
{
    /// <summary>
    /// Represents a settings template.
    /// </summary>
    [Serializable]
    [DataContract]
    [EntityIdentifier(Name = "SettingsTemplate")]
    public class SettingsTemplate : BaseEntity
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the is global.
        /// </summary>
        [DataMember]
        public bool IsGlobal { get; set; }

        /// <summary>
        /// Gets or sets the template type.
        /// </summary>
        [DataMember]
        public SettingTemplateType TemplateType { get; set; }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        [DataMember]
        public List<SettingsAttribute> Attributes { get; set; }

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
