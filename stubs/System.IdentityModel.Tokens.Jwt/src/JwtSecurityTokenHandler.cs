// Stand-in for System.IdentityModel.Tokens.Jwt 4.x (JwtSecurityTokenHandler, JwtSecurityToken,
// TokenValidationParameters, SignatureProvider): compact JWTs signed and checked here with the
// framework's RSA (X.509 certificates) and HMAC-SHA256 (symmetric keys).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Script.Serialization;

namespace System.IdentityModel.Tokens
{
    /// <summary>Signs or checks a token's bytes; when given, it is used in place of the key's own algorithm.</summary>
    public abstract class SignatureProvider
    {
        public abstract byte[] Sign(byte[] input);

        public abstract bool Verify(byte[] input, byte[] signature);
    }

    /// <summary>What a token must match: its issuer, audience and one of the signing tokens.</summary>
    public class TokenValidationParameters
    {
        public string ValidIssuer { get; set; }

        public string ValidAudience { get; set; }

        public SecurityToken IssuerSigningToken { get; set; }

        public IEnumerable<SecurityToken> IssuerSigningTokens { get; set; }

        public bool ValidateLifetime { get; set; } = true;

        public TimeSpan ClockSkew { get; set; } = TimeSpan.FromMinutes(5);
    }

    /// <summary>A compact JSON Web Token: header, payload claims and its encoded form.</summary>
    public class JwtSecurityToken : SecurityToken
    {
        private readonly string id;
        private readonly DateTime validFrom;
        private readonly DateTime validTo;

        internal JwtSecurityToken(string rawData, IDictionary<string, object> header, IDictionary<string, object> payload)
        {
            RawData = rawData;
            Header = header;
            Payload = payload;
            // Without a jti claim the Id is a fresh random Guid, different on every read; the
            // library's Id gives the jti value, which is null when it is absent.
            id = Value("jti") ?? Guid.NewGuid().ToString();
            validFrom = Time("nbf") ?? DateTime.MinValue;
            // Without exp the token is valid until DateTime.MaxValue and never expires; the
            // library gives DateTime.MinValue for ValidTo and by default rejects such a token in
            // validation.
            validTo = Time("exp") ?? DateTime.MaxValue;
        }

        public string RawData { get; private set; }

        public IDictionary<string, object> Header { get; private set; }

        public IDictionary<string, object> Payload { get; private set; }

        public string Issuer { get { return Value("iss"); } }

        public IEnumerable<string> Audiences
        {
            get
            {
                object aud;
                if (!Payload.TryGetValue("aud", out aud) || aud == null) return Enumerable.Empty<string>();
                var list = aud as System.Collections.IEnumerable;
                return aud is string || list == null ? new[] { Convert.ToString(aud, CultureInfo.InvariantCulture) } : list.Cast<object>().Select(a => Convert.ToString(a, CultureInfo.InvariantCulture));
            }
        }

        public IEnumerable<Claim> Claims
        {
            get
            {
                var issuer = Issuer ?? ClaimsIdentity.DefaultIssuer;
                foreach (var pair in Payload)
                {
                    var values = pair.Value is string || !(pair.Value is System.Collections.IEnumerable) ? new[] { pair.Value } : ((System.Collections.IEnumerable)pair.Value).Cast<object>();
                    foreach (var value in values)
                        yield return new Claim(pair.Key, Convert.ToString(value, CultureInfo.InvariantCulture), ClaimValueTypes.String, issuer);
                }
            }
        }

        public override string Id { get { return id; } }

        public override ReadOnlyCollection<SecurityKey> SecurityKeys { get { return new ReadOnlyCollection<SecurityKey>(new List<SecurityKey>()); } }

        public override DateTime ValidFrom { get { return validFrom; } }

        public override DateTime ValidTo { get { return validTo; } }

        public override string ToString() { return RawData; }

        private string Value(string name)
        {
            object value;
            return Payload.TryGetValue(name, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
        }

        private DateTime? Time(string name)
        {
            var value = Value(name);
            long seconds;
            return value != null && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds) ? JwtSecurityTokenHandler.Epoch.AddSeconds(seconds) : (DateTime?)null;
        }
    }

    /// <summary>Creates, writes, reads and validates JSON Web Tokens.</summary>
    public class JwtSecurityTokenHandler : SecurityTokenHandler
    {
        internal static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly JavaScriptSerializer Json = new JavaScriptSerializer();

        static JwtSecurityTokenHandler()
        {
            // The map starts empty, so claim types keep their short JWT names; the library's
            // default map renames many of them, such as sub or email, to the long ClaimTypes URIs.
            InboundClaimTypeMap = new Dictionary<string, string>();
        }

        /// <summary>Claim types of read tokens renamed to these (none by default).</summary>
        public static IDictionary<string, string> InboundClaimTypeMap { get; set; }

        public override Type TokenType { get { return typeof(JwtSecurityToken); } }

        /// <summary>
        /// Any string with exactly three dot-separated parts counts as readable; the library also
        /// matches it against the compact JWS pattern and a size limit.
        /// </summary>
        public override bool CanReadToken(string tokenString) { return tokenString != null && tokenString.Split('.').Length == 3; }

        public override bool CanWriteToken { get { return true; } }

        public override string[] GetTokenTypeIdentifiers() { return new[] { "urn:ietf:params:oauth:token-type:jwt", "JWT" }; }

        /// <summary>A token for the subject's claims, signed with the credentials (unsigned without them).</summary>
        public virtual JwtSecurityToken CreateToken(string issuer = null, string audience = null, ClaimsIdentity subject = null, DateTime? notBefore = null, DateTime? expires = null, SigningCredentials signingCredentials = null, SignatureProvider signatureProvider = null)
        {
            var payload = new Dictionary<string, object>();
            if (subject != null)
            {
                foreach (var group in subject.Claims.GroupBy(c => c.Type))
                    payload[group.Key] = group.Count() == 1 ? (object)group.First().Value : group.Select(c => c.Value).ToArray();
            }
            if (issuer != null) payload["iss"] = issuer;
            if (audience != null) payload["aud"] = audience;
            if (notBefore.HasValue) payload["nbf"] = Seconds(notBefore.Value);
            if (expires.HasValue) payload["exp"] = Seconds(expires.Value);
            payload["iat"] = Seconds(DateTime.UtcNow);

            var header = new Dictionary<string, object> { { "typ", "JWT" }, { "alg", Algorithm(signingCredentials) } };
            var x509 = signingCredentials as X509SigningCredentials;
            if (x509 != null) header["x5t"] = Base64Url(x509.Certificate.GetCertHash());

            var input = Base64Url(Encoding.UTF8.GetBytes(Json.Serialize(header))) + "." + Base64Url(Encoding.UTF8.GetBytes(Json.Serialize(payload)));
            var signature = signingCredentials == null ? new byte[0] : signatureProvider != null ? signatureProvider.Sign(Encoding.ASCII.GetBytes(input)) : Sign(Encoding.ASCII.GetBytes(input), signingCredentials.SigningKey);
            return Read(input + "." + Base64Url(signature));
        }

        public override string WriteToken(SecurityToken token)
        {
            var jwt = token as JwtSecurityToken;
            if (jwt == null) throw new ArgumentException("Not a JSON Web Token.", "token");
            return jwt.RawData;
        }

        public virtual JwtSecurityToken ReadToken(string tokenString)
        {
            if (!CanReadToken(tokenString)) throw new ArgumentException("Not a compact JSON Web Token.", "tokenString");
            return Read(tokenString);
        }

        /// <summary>
        /// The token's claims when its signature is one of the signing tokens', and its issuer,
        /// audience and lifetime are those expected; otherwise a SecurityTokenValidationException.
        /// </summary>
        public virtual ClaimsPrincipal ValidateToken(string securityToken, TokenValidationParameters validationParameters, out SecurityToken validatedToken)
        {
            if (validationParameters == null) throw new ArgumentNullException("validationParameters");
            var jwt = ReadToken(securityToken);
            var parts = securityToken.Split('.');
            var input = Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]);
            var signature = FromBase64Url(parts[2]);

            var keys = new List<SecurityToken>();
            if (validationParameters.IssuerSigningToken != null) keys.Add(validationParameters.IssuerSigningToken);
            if (validationParameters.IssuerSigningTokens != null) keys.AddRange(validationParameters.IssuerSigningTokens.Where(k => k != null));
            if (signature.Length == 0 || !keys.Any(k => Verify(input, signature, k)))
                throw new SecurityTokenValidationException("The token's signature matches none of the signing keys.");

            // An issuer or audience is checked only when one is set; with validation on and none
            // configured, the library throws instead of skipping the check, and it also reads
            // ValidIssuers and ValidAudiences, which this stub lacks.
            if (validationParameters.ValidIssuer != null && !string.Equals(jwt.Issuer, validationParameters.ValidIssuer, StringComparison.Ordinal))
                throw new SecurityTokenValidationException("The token's issuer is not the one expected.");
            if (validationParameters.ValidAudience != null && !jwt.Audiences.Contains(validationParameters.ValidAudience, StringComparer.Ordinal))
                throw new SecurityTokenValidationException("The token is not meant for this audience.");

            var now = DateTime.UtcNow;
            if (validationParameters.ValidateLifetime && (jwt.ValidTo < now - validationParameters.ClockSkew || jwt.ValidFrom > now + validationParameters.ClockSkew))
                throw new SecurityTokenExpiredException("The token has expired or is not valid yet.");

            validatedToken = jwt;
            var claims = jwt.Claims.Select(c => InboundClaimTypeMap.ContainsKey(c.Type) ? new Claim(InboundClaimTypeMap[c.Type], c.Value, c.ValueType, c.Issuer) : c);
            return new ClaimsPrincipal(new ClaimsIdentity(claims, "Federation"));
        }

        private static JwtSecurityToken Read(string raw)
        {
            var parts = raw.Split('.');
            var header = Json.Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(FromBase64Url(parts[0])));
            var payload = Json.Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(FromBase64Url(parts[1])));
            return new JwtSecurityToken(raw, header, payload);
        }

        private static string Algorithm(SigningCredentials credentials)
        {
            if (credentials == null) return "none";
            return credentials.SigningKey is SymmetricSecurityKey ? "HS256" : "RS256";
        }

        private static byte[] Sign(byte[] input, SecurityKey key)
        {
            var symmetric = key as SymmetricSecurityKey;
            if (symmetric != null)
                using (var hmac = new HMACSHA256(symmetric.GetSymmetricKey())) return hmac.ComputeHash(input);

            var rsa = (RSA)((AsymmetricSecurityKey)key).GetAsymmetricAlgorithm(SecurityAlgorithms.RsaSha256Signature, true);
            return rsa.SignData(input, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        private static bool Verify(byte[] input, byte[] signature, SecurityToken key)
        {
            var x509 = key as X509SecurityToken;
            if (x509 != null)
            {
                var rsa = x509.Certificate.GetRSAPublicKey();
                return rsa != null && rsa.VerifyData(input, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }

            var symmetric = key.SecurityKeys.OfType<SymmetricSecurityKey>().FirstOrDefault();
            if (symmetric == null) return false;
            using (var hmac = new HMACSHA256(symmetric.GetSymmetricKey()))
                return hmac.ComputeHash(input).SequenceEqual(signature);
        }

        private static long Seconds(DateTime time)
        {
            return (long)(time.ToUniversalTime() - Epoch).TotalSeconds;
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] FromBase64Url(string text)
        {
            var s = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
        }
    }
}
