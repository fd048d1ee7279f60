using System.Runtime.Serialization;
using NorbeVex.AuthServer.Core.Models.Authentication;

namespace NorbeVex.AuthorizationServer.Models
{
    /// <summary>
    /// The login form as the login screens post it: the user's credentials (the password is the
    /// base's), the company, the client and the page it was posted from.
    /// </summary>
    [DataContract]
    public class LoginViewModel : AuthenticationInfo
    {
        [DataMember] public string State { get; set; }
        [DataMember] public string AccessKey { get; set; }
        [DataMember] public string AuthenticationTypeId { get; set; }
        [DataMember] public string Provider { get; set; }
        [DataMember] public string ClientId { get; set; }
        [DataMember] public string PostbackUrl { get; set; }
    }
}
