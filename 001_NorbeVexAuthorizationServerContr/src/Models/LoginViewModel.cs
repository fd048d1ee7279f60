using NorbeVex.AuthServer.Core.Models.Authentication;

namespace NorbeVex.AuthorizationServer.Models
{
    /// <summary>
    /// The login form as the login screens post it: the user's credentials, the company, the client
    /// and the page it was posted from.
    /// </summary>
    public class LoginViewModel : AuthenticationInfo
    {
        public string Password { get; set; }
        public string State { get; set; }
        public string AccessKey { get; set; }
        public string AuthenticationTypeId { get; set; }
        public string Provider { get; set; }
        public string ClientId { get; set; }
        public string PostbackUrl { get; set; }
    }
}
