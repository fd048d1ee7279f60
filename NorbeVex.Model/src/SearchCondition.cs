#region NameSpace

using System;
using System.Runtime.Serialization;

#endregion NameSpace

namespace NorbeVex.Model
{
    /// <summary>
    /// Base of the search conditions: a condition text, sorting and the page of records to return
    /// </summary>
    [Serializable]
    [DataContract]
    public class SearchCondition : ISearchCondition
    {
        /// <summary>
        /// Gets or sets the condition.
        /// </summary>
        /// <value>The condition.</value>
        [DataMember]
        public string Condition { get; set; }

        /// <summary>
        /// Gets or sets the column to sort by.
        /// </summary>
        [DataMember]
        public string SortString { get; set; }

        /// <summary>
        /// Gets or sets the sort direction (ASC or DESC).
        /// </summary>
        [DataMember]
        public string SortExpression { get; set; }

        /// <summary>
        /// Gets or sets the row number of the first record of the page (1 based).
        /// </summary>
        [DataMember]
        public int RecordStart { get; set; }

        /// <summary>
        /// Gets or sets the row number of the last record of the page.
        /// </summary>
        [DataMember]
        public int RecordEnd { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the total count of the records is wanted.
        /// </summary>
        [DataMember]
        public bool SetTotalCount { get; set; }
    }
}
