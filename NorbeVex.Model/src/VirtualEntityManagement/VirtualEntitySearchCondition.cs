#region NameSpace

#region NameSpace

using System.Runtime.Serialization;
using NorbeVex.Model.DataManagement;

#endregion NameSpace

#endregion NameSpace

namespace NorbeVex.Model.VirtualEntityManagement
{
    /// <summary>
    /// Virtual Entity search condition class
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class VirtualEntitySearchCondition : SearchCondition
    {
        /// <summary>
        /// Gets or sets EntityId
        /// </summary>
        [DataMember]
        public string EntityId
        {
            // DataContract deserialization skips constructors and field initializers, so any
            // default added here will not apply to deserialized conditions; a missing member stays
            // null.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        /// <value>The tenant id.</value>
        [DataMember]
        public string TenantId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the reference id.
        /// </summary>
        /// <value>The reference id.</value>
        [DataMember]
        public string[] ReferenceId
        {
            // The array holds several reference ids despite the singular name, and is null, not
            // empty, when the caller omits it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the extended fields search condition.
        /// </summary>
        /// <value>The extended fields search condition.</value>
        [DataMember]
        public ExtendedFieldsSearchCondition ExtendedFieldsSearchCondition
        {
            // Stays null when no extended-field filter is sent, so readers must check before use.
            get;
            set;
        }
    }
}
