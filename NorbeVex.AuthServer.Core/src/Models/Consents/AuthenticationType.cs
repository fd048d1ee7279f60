/*
 * Describes one authentication type row as a data contract. ConsentManagementEntities maps it to
 * AuthenticationTypes and requires each type to belong to one AuthenticationProvider through
 * ProviderId.
 */
namespace NorbeVex.AuthServer.Core.Models.Consents
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A way of signing in offered by an authentication provider (a row of AuthenticationTypes).
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class AuthenticationType
    {
        [DataMember()]
        public Guid Id { get; set; }

        /// <summary>
        /// This is the foreign key the model configures for AuthenticationProvider. The relation is
        /// required, so every type row must name an existing provider.
        /// </summary>
        [DataMember()]
        public Guid ProviderId { get; set; }

        [DataMember()]
        public string Name { get; set; }

        [DataMember()]
        public string Description { get; set; }

        [DataMember()]
        public string Links { get; set; }

        [DataMember()]
        public string Mode { get; set; }

        [DataMember()]
        public Guid CreatedBy { get; set; }

        [DataMember()]
        public DateTime CreatedOn { get; set; }

        [DataMember()]
        public Guid? UpdatedBy { get; set; }

        [DataMember()]
        public DateTime? UpdatedOn { get; set; }

        [DataMember()]
        public bool Status { get; set; }

        /// <summary>
        /// Virtual, so Entity Framework can load the provider lazily through a proxy.
        /// </summary>
        [DataMember()]
        public virtual AuthenticationProvider AuthenticationProvider { get; set; }
    }
}
