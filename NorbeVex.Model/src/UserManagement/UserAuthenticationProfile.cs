#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.UserManagement
{
    /// <summary>
    /// Represents the authentication profile of a user.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserAuthenticationProfile : BaseEntity
    {
        /// <summary>
        /// Gets or sets the tenant id.
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }

        /// <summary>
        /// Gets or sets the company code.
        /// </summary>
        [DataMember]
        public string CompanyCode { get; set; }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the email id.
        /// </summary>
        [DataMember]
        public string EmailId { get; set; }

        /// <summary>
        /// Gets or sets the authentication provier id.
        /// </summary>
        [DataMember]
        public string AuthenticationProvierId { get; set; }

        /// <summary>
        /// Gets or sets the authentication type id.
        /// </summary>
        [DataMember]
        public string AuthenticationTypeId { get; set; }

        /// <summary>
        /// Gets or sets the client id.
        /// </summary>
        [DataMember]
        public string ClientId { get; set; }

        /// <summary>
        /// Gets or sets the provider identifier.
        /// </summary>
        [DataMember]
        public string ProviderIdentifier { get; set; }
    }
}
