using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.User
{
    /// <summary>
    /// Id and TenantId are plain strings, so nothing checks their format when a condition is built
    /// or deserialized.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserSearchCondition
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the tenant identifier.
        /// </summary>
        /// <value>
        /// The tenant identifier.
        /// </value>
        [DataMember]
        public string TenantId { get; set; }
    }
}
