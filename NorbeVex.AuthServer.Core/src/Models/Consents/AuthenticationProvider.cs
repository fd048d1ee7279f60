/*
 * Authentication provider record for data-contract serialization, with a collection of the
 * authentication types it offers.
 */
namespace NorbeVex.AuthServer.Core.Models.Consents
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [Serializable()]
    [DataContract()]
    public class AuthenticationProvider
    {
        /// <summary>
        /// The collection starts empty, not null, so callers can add to it straight after
        /// construction.
        /// </summary>
        public AuthenticationProvider()
        {
            AuthenticationTypes = new HashSet<AuthenticationType>();
        }

        [DataMember()]
        public Guid Id { get; set; }

        [DataMember()]
        public string Name { get; set; }

        [DataMember()]
        public string Description { get; set; }

        [DataMember()]
        public DateTime CreatedOn { get; set; }

        [DataMember()]
        public Guid CreatedBy { get; set; }

        [DataMember()]
        public DateTime? UpdatedOn { get; set; }

        [DataMember()]
        public Guid? UpdatedBy { get; set; }

        [DataMember()]
        public bool Status { get; set; }

        /// <summary>
        /// This member has no DataMember attribute, so data-contract serialization leaves it out of
        /// the output.
        /// </summary>
        public virtual ICollection<AuthenticationType> AuthenticationTypes { get; set; }
    }
}
