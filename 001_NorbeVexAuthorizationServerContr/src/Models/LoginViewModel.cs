using NorbeVex.AuthServer.Core.Models.Authentication;
using NorbeVex.AuthServer.Core.Models.Authorization;

namespace NorbeVex.AuthorizationServer.Models
{
    /// <summary>
    /// The login form as the login screens post it: the user's credentials, the company and the
    /// stored sign-in request it answers.
    /// </summary>
    public class LoginViewModel : AuthenticationInfo
    {
        public string Password { get; set; }
        public string State { get; set; }
        public string AccessKey { get; set; }
        public string AuthenticationTypeId { get; set; }
        public string Provider { get; set; }
        public CelloAuthorizationContext SignInRequest { get; set; }
    }
}
