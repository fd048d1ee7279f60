#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// The query parts of a data scope: its select list and condition, or the bridge condition of an entity based data scope
    /// </summary>
    [Serializable]
    [DataContract]
    public class Filter
    {
        /// <summary>
        /// Gets or sets the select query of the scope.
        /// </summary>
        [DataMember]
        public string SelectList { get; set; }

        /// <summary>
        /// Gets or sets the condition (the bridge condition in an entity based data scope).
        /// </summary>
        [DataMember]
        public string Condition { get; set; }

        /// <summary>
        /// Gets or sets the entity property the bridge condition compares.
        /// </summary>
        [DataMember]
        public string ConditionProperty { get; set; }

        /// <summary>
        /// Gets or sets the query that tests a subject against the scope; @Condition stands for the subject.
        /// </summary>
        [DataMember]
        public string ContainsCondition { get; set; }
    }
}
