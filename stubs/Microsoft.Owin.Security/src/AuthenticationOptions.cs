// Stand-in for Microsoft.Owin.Security (AuthenticationOptions, AuthenticationMode, AuthenticationTicket,
// ISecureDataFormat, ICertificateValidator): the base types of OWIN authentication middleware.
using System.Net.Security;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;

namespace Microsoft.Owin.Security
{
    public enum AuthenticationMode
    {
        Active,
        Passive
    }

    public abstract class AuthenticationOptions
    {
        protected AuthenticationOptions(string authenticationType)
        {
            Description = new AuthenticationDescription();
            AuthenticationType = authenticationType;
            AuthenticationMode = AuthenticationMode.Active;
        }

        public string AuthenticationType
        {
            get { return Description.AuthenticationType; }
            set { Description.AuthenticationType = value; }
        }

        public AuthenticationMode AuthenticationMode { get; set; }

        public AuthenticationDescription Description { get; set; }
    }

    public class AuthenticationTicket
    {
        public AuthenticationTicket(ClaimsIdentity identity, AuthenticationProperties properties)
        {
            Identity = identity;
            Properties = properties ?? new AuthenticationProperties();
        }

        public ClaimsIdentity Identity { get; private set; }

        public AuthenticationProperties Properties { get; private set; }
    }

    public interface ISecureDataFormat<TData>
    {
        string Protect(TData data);

        TData Unprotect(string protectedText);
    }

    public interface ICertificateValidator
    {
        bool Validate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);
    }
}
