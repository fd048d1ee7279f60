using System.Collections.Generic;
using System.Runtime.Serialization;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Authentication;

namespace NorbeVex.AuthorizationServer.Models
{
    /// <summary>
    /// What a login screen shows: the company and client, the sign-in providers to choose from,
    /// the form's target and its state token, the company's logos and the sign-in a requesting
    /// provider started. Its base is a data contract, so each member the page reads is a data
    /// member.
    /// </summary>
    [DataContract]
    public class LoginModel : AuthenticationInfo
    {
        [DataMember] public string ClientId { get; set; }
        [DataMember] public string Title { get; set; }
        [DataMember] public string State { get; set; }
        [DataMember] public string AccessKey { get; set; }
        [DataMember] public string PostbackUrl { get; set; }
        [DataMember] public string Provider { get; set; }
        [DataMember] public string AuthenticationTypeId { get; set; }
        [DataMember] public List<ExternalLoginProviders> Providers { get; set; }
        [DataMember] public string ReturnUrl { get; set; }
        [DataMember] public string LogoUrl { get; set; }
        [DataMember] public bool IsCloudPricingEnabled { get; set; }
        [DataMember] public string CloudPricingLogoUrl { get; set; }
        [DataMember] public string ErrorMessage { get; set; }
        [DataMember] public CelloAuthenticationContext AuthenticationContext { get; set; }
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
