// Stand-in for WIF 3.5's claims model (Microsoft.IdentityModel.Claims): claims principals and
// identities whose claims the code reads and rewrites.
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace Microsoft.IdentityModel.Claims
{
    public class Claim
    {
        public Claim(string claimType, string value)
        {
            ClaimType = claimType;
            Value = value;
        }

        public string ClaimType { get; private set; }

        public string Value { get; private set; }
    }

    public class ClaimCollection : List<Claim>
    {
    }

    public class ClaimsIdentityCollection : List<IClaimsIdentity>
    {
    }

    public interface IClaimsIdentity : IIdentity
    {
        ClaimCollection Claims { get; }
    }

    public interface IClaimsPrincipal : IPrincipal
    {
        ClaimsIdentityCollection Identities { get; }
    }

    public static class ClaimTypes
    {
        public const string Name = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";
    }

    /// <summary>An identity of claims; its name is its name claim, and it is authenticated when it has an authentication type.</summary>
    public class ClaimsIdentity : IClaimsIdentity
    {
        private readonly ClaimCollection claims = new ClaimCollection();

        public ClaimsIdentity(IEnumerable<Claim> claims, string authenticationType)
        {
            this.claims.AddRange(claims);
            AuthenticationType = authenticationType;
        }

        public ClaimCollection Claims
        {
            get { return claims; }
        }

        public string AuthenticationType { get; private set; }

        public bool IsAuthenticated
        {
            get { return !string.IsNullOrEmpty(AuthenticationType); }
        }

        public string Name
        {
            get { return claims.Where(c => c.ClaimType == ClaimTypes.Name).Select(c => c.Value).FirstOrDefault(); }
        }
    }
}
