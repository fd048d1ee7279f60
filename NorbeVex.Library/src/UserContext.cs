using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.Library
{
    /// <summary>
    /// The current user's identity as it travels in a WCF message header named after this type.
    /// </summary>
    [DataContract]
    public class UserContext
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string TenantID { get; set; }

        [DataMember]
        public string SessionTenantID { get; set; }

        [DataMember]
        public bool OnBehalfOfUser { get; set; }

        [DataMember]
        public string LoggedInUserId { get; set; }

        [DataMember]
        public string LoggedInUserTenantId { get; set; }

        [DataMember]
        public string LoggedInUserName { get; set; }

        [DataMember]
        public Dictionary<string, string> AdditionalProperties { get; set; }

        /// <summary>
        /// The context of the user of the current call, read from the identity provider.
        /// </summary>
        public UserContext GetUserContext()
        {
            IUserIdentityProvider provider = UserIdentityProviderFactory.GetUserIdentityProvider();
            this.Name = provider.Name;
            this.UserId = provider.UserId;
            this.TenantID = provider.TenantId;
            this.SessionTenantID = provider.SessionTenantId;
            this.OnBehalfOfUser = provider.OnBehalfOfUser;
            this.LoggedInUserId = provider.LoggedInUserId;
            this.LoggedInUserTenantId = provider.LoggedInUserTenantId;
            this.LoggedInUserName = provider.LoggedInUserName;
            this.AdditionalProperties = provider.AdditionalProperties;
            return this;
        }
    }
}
