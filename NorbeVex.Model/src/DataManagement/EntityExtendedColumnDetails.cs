#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// The extension column that holds an extended field.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityExtendedColumnDetails
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the column name.
        /// </summary>
        [DataMember]
        public string ColumnName { get; set; }
    }
}
