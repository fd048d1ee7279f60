#region NameSpace

using System;
using System.Runtime.Serialization;

#endregion NameSpace

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// Search condition on the extended fields of an entity: a free text search value, or a
    /// condition tree; the condition text is formed from them by the search service
    /// </summary>
    [Serializable]
    [DataContract]
    [KnownType(typeof(Condition))]
    [KnownType(typeof(BracketCondition))]
    [KnownType(typeof(FieldCondition))]
    [KnownType(typeof(ValueCondition))]
    public class ExtendedFieldsSearchCondition : ISearchCondition
    {
        /// <summary>
        /// Gets or sets the condition text formed from the search value or the condition tree.
        /// </summary>
        [DataMember]
        public string Condition { get; set; }

        /// <summary>
        /// Gets or sets the entity identifier.
        /// </summary>
        [DataMember]
        public string EntityIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the tenant identifier.
        /// </summary>
        [DataMember]
        public string TenantIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the free text searched in every extended field; when set, the condition
        /// tree is not used.
        /// </summary>
        [DataMember]
        public string SearchValue { get; set; }

        /// <summary>
        /// Gets or sets the condition tree on the extended fields.
        /// </summary>
        [DataMember]
        public ICondition SearchCondition { get; set; }

        /// <summary>
        /// Gets or sets the name of the extended field to sort by.
        /// </summary>
        [DataMember]
        public string SortFieldName { get; set; }

        /// <summary>
        /// Gets or sets the sort direction.
        /// </summary>
        [DataMember]
        public ExtendedFieldSorting SortDirection { get; set; }
    }
}
