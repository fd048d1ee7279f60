using System;
using System.Runtime.Serialization;

namespace NorbeVex.Model.DataManagement
{
    /// <summary>
    /// Represents the cardinality of the Entity relation, it represents relation between the entities
    /// </summary>
    [DataContract]
    [Serializable]
    public enum EntityRelationCardinality
    {
        /// <summary>
        /// In this cardinality relation is one to one, for each record of entity there will only one record of relational entity
        /// e.g : for Employee there will only one Address
        /// </summary>
        [EnumMember]
        OneToOne,

        /// <summary>
        /// In this cardinality relation is one to many, for each record in entity there will be many records in relational entity
        /// e.g : for ToDo Task there will be many ToDo Sub-Tasks
        /// </summary>
        [EnumMember]
        OneToMany,

        /// <summary>
        /// In this cardinality relation is many to many, for each record of entity there will be many records of relational entity
        /// e.g : for  Student there will be many Teachers 
        /// </summary>
        [EnumMember]
        ManyToMany,

        /// <summary>
        /// In this cardinality relation is many to one, for each record in entity there will be only one record in relational entity
        /// e.g : for Employee there will be only one Manager
        /// </summary>
        [EnumMember]
        ManyToOne
    }
}
