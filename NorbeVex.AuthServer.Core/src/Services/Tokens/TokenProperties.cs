/*
 * Groups the nonce, issuer, audience, subject, validity window, signing credentials and signature
 * provider into one mutable object, with no logic beyond the constructor.
 */
using System;
using System.IdentityModel.Tokens;
using System.Security.Claims;

namespace  NorbeVex.AuthServer.Core.Services.Tokens
{
    /// <summary>
	/// 
	/// Token Properties for the SecurityProvider Token Handler validation
	/// 
	/// </summary>
    public class TokenProperties
    {
        public TokenProperties()
        {
            // Null is also the default, so every property stays null until a caller sets it.
            signatureProvider = null;
        }
        public string nonce { get; set; }
        public string issuer { get; set; }
        public string audience { get; set; }
        public ClaimsIdentity subject { get; set; }
        public DateTime? notBefore { get; set; }
        public DateTime? expires { get; set; }
        public SigningCredentials signingCredentials { get; set; }
        public SignatureProvider signatureProvider { get; set; }
        
    }
}
