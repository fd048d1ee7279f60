using System;
using System.Runtime.Serialization;

namespace NorbeVex.AuthServer.Core.Models.Authentication
{
    /// <summary>
    /// It holds the essentials of user information.
    /// </summary>
    [Serializable]
    [DataContract]
    public class BasicUserInfo
    {
        /// <summary>
        /// User Identifier
        /// </summary>
        [DataMember]
        public string Identifier { get; set; }
        /// <summary>
        /// User name
        /// </summary>
        [DataMember]
        public string UserName { get; set; }
        /// <summary>
        /// User Email id
        /// </summary>
        [DataMember]
        public string EmailId { get; set; }
        /// <summary>
        /// First Name
        /// </summary>
        [DataMember]
        public string FirstName { get; set; }
        /// <summary>
        /// Last Name
        /// </summary>
        [DataMember]
        public string LastName { get; set; }
        /// <summary>
        /// Middle Name
        /// </summary>
        [DataMember]
        public string MiddleName { get; set; }
        /// <summary>
        /// Tenant Id
        /// </summary>
        [DataMember]
        public string TenantId { get; set; }
        /// <summary>
        /// Password
        /// </summary>
        [DataMember]
        public string Password { get; set; }
    }
}
