namespace NorbeVex.AuthorizationServer.Models
{
    /// <summary>
    /// What the registration page starts from: the company and client, the authentication type
    /// and identity provider the user registers with, the page's access key and where it was
    /// opened from, and the user an external provider names.
    /// </summary>
    public class CelloRegistrationModel
    {
        public string CompanyCode { get; set; }
        public string ClientId { get; set; }
        public string AccessKey { get; set; }
        public string AuthType { get; set; }
        public string IdentityProvider { get; set; }
        public string LocationString { get; set; }
        public string UserName { get; set; }
        public string UserId { get; set; }
    }
}
