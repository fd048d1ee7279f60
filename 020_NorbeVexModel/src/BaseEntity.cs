#region Namespace

using System;
using System.Runtime.Serialization;
using NorbeVex.Model.DataManagement;

#endregion Namespace

namespace NorbeVex.Model
{
    /// <summary>
    /// Base class of the entities that the DALs, services and views handle.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BaseEntity
    {
        /// <summary>
        /// Stores the entity identifier once it is set
        /// </summary>
        private string entityIdentifier;

        /// <summary>
        /// Gets or sets the identifier (the primary key value) of the record.
        /// </summary>
        [DataMember]
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the entity identifier. Unless set, it is the name of the type's
        /// EntityIdentifierAttribute, the type name when that name is empty, or null without the
        /// attribute.
        /// </summary>
        [DataMember]
        public string EntityIdentifier
        {
            get
            {
                if (!string.IsNullOrEmpty(this.entityIdentifier))
                {
                    return this.entityIdentifier;
                }

                object[] attributes = this.GetType().GetCustomAttributes(typeof(EntityIdentifierAttribute), true);
                if (attributes.Length == 0)
                {
                    return null;
                }

                string name = ((EntityIdentifierAttribute)attributes[0]).Name;
                return string.IsNullOrEmpty(name) ? this.GetType().Name : name;
            }

            set
            {
                this.entityIdentifier = value;
            }
        }

        /// <summary>
        /// Gets or sets the extended fields row of the record.
        /// </summary>
        [DataMember]
        public ExtendedEntityRow ExtendedRow { get; set; }
    }
}
