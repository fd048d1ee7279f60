using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.Tokens
{
    /// <summary>
    /// Only members marked DataMember take part in data contract serialization.
    /// </summary>
    [DataContract]
    [Serializable]
    public class TokenDetail
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public String TokenType { get; set; }

        [DataMember]
        public String Token { get; set; }

        [DataMember]
        public Guid CreatedBy { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// The update fields are nullable so a token that was never updated has none, while the
        /// creation fields always hold a value.
        /// </summary>
        [DataMember]
        public DateTime? UpdatedOn { get; set; }

        [DataMember]
        public Guid? UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TokenDetail"/> is status.
        /// </summary>
        /// <value>
        ///   <c>true</c> if status; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool Status { get; set; }

        [DataMember]
        public Guid ClientId { get; set; }
    }
}
