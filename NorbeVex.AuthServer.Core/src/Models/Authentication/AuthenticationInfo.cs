using NorbeVex.AuthServer.Core.Models.Status;
using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.Authentication
{
    /// <summary>
    /// It holds user authentication information
    /// </summary>
    [Serializable]
    [DataContract]
    public class AuthenticationInfo : BasicUserInfo
    {
        /// <summary>
        /// The tenant code given by the user; CelloApiController maps such codes to a tenant id.
        /// </summary>
        [DataMember]
        public string CompanyCode { get; set; }
        /// <summary>
        /// Message to display
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Security Question
        /// </summary>
        [DataMember]
        public string SecurityQuestion { get; set; }
        /// <summary>
        /// Security Answer
        /// </summary>
        [DataMember]
        public string SecurityAnswer { get; set; }
        /// <summary>
        /// New password to set.
        /// </summary>
        [DataMember]
        public string NewPassword { get; set; }
        /// <summary>
        /// Confirm password
        /// </summary>
        [DataMember]
        public string ConfirmPassword { get; set; }
        /// <summary>
        /// The id with the provider has been successfully authenticated.
        /// </summary>
        [DataMember]
        public string ProviderId { get; set; }

        /// <summary>
        /// Account Creation Status
        /// </summary>
        [DataMember]
        public UserStatus Status { get; set; }
    }
}
