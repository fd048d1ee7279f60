/*
 * Registration data for a user, adding to the base user fields the company code, client and
 * provider details, authentication type, password confirmation, registration key and application
 * type. Properties marked DataMember take part in data contract serialization, and the
 * Serializable attribute also allows binary serialization of all fields.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.Authentication
{
    /// <summary>
    /// It holds user detailed information
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserRegistrationInfo : BasicUserInfo
    {
        /// <summary>
        /// Company Code
        /// </summary>
        [DataMember]
        public string CompanyCode { get; set; }
        /// <summary>
        /// Message
        /// </summary>
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string State { get; set; }
        [DataMember]
        public string PostbackUrl { get; set; }
        [DataMember]
        public string ClientId { get; set; }
        [DataMember]
        public string ClientName { get; set; }
        [DataMember]
        public string ProviderId { get; set; }
        [DataMember]
        public string ProviderName { get; set; }
        [DataMember]
        public string AuthenticationTypeId { get; set; }
        [DataMember]
        public string AuthenticationType { get; set; }
        [DataMember]
        public string ProviderUserId { get; set; }
        [DataMember]
        public string ConfirmPassword { get; set; }
        [DataMember]
        public string RegistrationKey { get; set; }
        [DataMember]
        public string ApplicationType { get; set; }
    }
}
