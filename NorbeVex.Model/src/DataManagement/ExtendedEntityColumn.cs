#region NameSpace

using System;
using System.Runtime.Serialization;

#endregion NameSpace

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// The value of one extended field in an extended row
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExtendedEntityColumn
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedEntityColumn"/> class.
        /// </summary>
        public ExtendedEntityColumn()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedEntityColumn"/> class.
        /// </summary>
        /// <param name="entityFieldIdentifier">The entity field identifier.</param>
        public ExtendedEntityColumn(string entityFieldIdentifier)
        {
            this.EntityFieldIdentifier = entityFieldIdentifier;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedEntityColumn"/> class.
        /// </summary>
        /// <param name="entityFieldIdentifier">The entity field identifier.</param>
        /// <param name="value">The value.</param>
        public ExtendedEntityColumn(string entityFieldIdentifier, string value)
        {
            this.EntityFieldIdentifier = entityFieldIdentifier;
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets the id of the value row.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the entity field identifier.
        /// </summary>
        [DataMember]
        public string EntityFieldIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [DataMember]
        public string Value { get; set; }
    }
}
