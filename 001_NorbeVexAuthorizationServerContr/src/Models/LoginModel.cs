using System.Collections.Generic;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Authentication;

namespace NorbeVex.AuthorizationServer.Models
{
    /// <summary>
    /// What a login screen shows: the company and client, the sign-in providers to choose from,
    /// the form's target and its state token, the company's logos and the sign-in a requesting
    /// provider started.
    /// </summary>
    public class LoginModel : AuthenticationInfo
    {
        public string ClientId { get; set; }
        public string Title { get; set; }
        public string State { get; set; }
        public string AccessKey { get; set; }
        public string PostbackUrl { get; set; }
        public string Provider { get; set; }
        public string AuthenticationTypeId { get; set; }
        public List<ExternalLoginProviders> Providers { get; set; }
        public string ReturnUrl { get; set; }
        public string LogoUrl { get; set; }
        public bool IsCloudPricingEnabled { get; set; }
        public string CloudPricingLogoUrl { get; set; }
        public string ErrorMessage { get; set; }
        public CelloAuthenticationContext AuthenticationContext { get; set; }
    }

    /// <summary>
    /// A sign-in provider offered on the login screen.
    /// </summary>
    public class ExternalLoginProviders
    {
        public string Name { get; set; }
        public string ProviderId { get; set; }
        public string Url { get; set; }
    }
}
