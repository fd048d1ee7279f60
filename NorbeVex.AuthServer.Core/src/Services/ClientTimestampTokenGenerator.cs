using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Security;
using NorbeVex.AuthServer.Core.Contracts;
using System.Globalization;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// Client based state token generator which verifies an incoming token against the client
    /// which initiated the request. The token holds the client identifier and a timestamp, protected
    /// (encrypted and signed) with the machine key, so only this server can issue one that IsValid accepts.
    /// Consuming clients will have to store each state token and ensure that the client
    /// identifier is matching on the authorization callback
    /// </summary>
    public class ClientTimestampTokenGenerator : IStateTokenGenerator
    {
        private const char _delimiter = ':';
        private static int _tokenLifetimeInSeconds;
        private const string TokenPurpose = "NorbeVex.AuthServer.Core.Services.ClientTimestampTokenGenerator";

        /// <summary>
        /// Gets or sets the client id.
        /// </summary>
        /// <value>
        /// The client id.
        /// </value>
        public string ClientId { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientTimestampTokenGenerator"/> class.
        /// </summary>
        public ClientTimestampTokenGenerator()
        {
            _tokenLifetimeInSeconds = AppSettingHelpers.GetValue<int>("StateTokenTtl");
        }

        /// <summary>
        /// Generates the token.
        /// </summary>
        /// <returns></returns>
        public string GenerateToken()
        {
            if (string.IsNullOrEmpty(ClientId))
            {
                throw new ArgumentNullException("ClientId", AuthServerResourceManager.GetResourceString("Exception_ClientIdentifierInvalid"));
            }

            long expiryTicks = DateTime.UtcNow.AddSeconds(_tokenLifetimeInSeconds).Ticks;
            string stateToken = Base64Url.Encode(MachineKey.Protect(Encoding.UTF8.GetBytes(
                string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", expiryTicks.ToString(), _delimiter, ClientId)), TokenPurpose));
            return HttpUtility.HtmlEncode(stateToken);
        }

        /// <summary>
        /// Determines whether the specified token is valid.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        public bool IsValid(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new ArgumentNullException("Token cannot be null or empty");
            }
            try
            {
                token = System.Web.HttpUtility.HtmlDecode(token);
                string decodedString = Encoding.UTF8.GetString(MachineKey.Unprotect(NorbeVex.AuthServer.Core.Ancilliary.Base64Url.Decode(token), TokenPurpose));
                if (!decodedString.Contains(_delimiter)) { return false; }
                string[] parts = decodedString.Split(_delimiter);
                var tokenClientId = parts[1];
                if (!ClientId.EqualsIgnoreCase(tokenClientId))
                {
                    return false;
                }
                long ticks = 0;
                if (!long.TryParse(parts[0], out ticks)) { return false; }
                var requestTime = new DateTime(ticks);
                return requestTime.Ticks >= DateTime.UtcNow.Ticks;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the specified token.
        /// </summary>
        /// <param name="token">The token.</param>
        public void Store(string token)
        {
            // No accumulator required for this implementation of token generator
            throw new NotSupportedException();
        }

        /// <summary>
        /// Invalidates the token.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        public bool InvalidateToken(string token)
        {
            // No accumulator required for this implementation of token generator
            throw new NotSupportedException();
        }
    }
}
