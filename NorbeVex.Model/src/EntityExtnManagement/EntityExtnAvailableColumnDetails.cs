#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.EntityExtnManagement
{
    /// <summary>
    /// An extension column that is free to hold a field.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityExtnAvailableColumnDetails
    {
        /// <summary>
        /// Gets or sets the id of the column.
        /// </summary>
        [DataMember]
        public string EntityExtnAvailableColumnId { get; set; }

        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        [DataMember]
        public string EntityExtnAvailableColumnName { get; set; }
    }
}
