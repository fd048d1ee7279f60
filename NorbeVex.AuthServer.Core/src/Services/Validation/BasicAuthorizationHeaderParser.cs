/*
 * Parses a Basic authorization header value by stripping the scheme text, Base64-decoding the rest
 * as UTF-8 and splitting it into an identifier, an optional user name and a secret. A malformed
 * value yields false with headerParameters left null, while a null or empty header throws instead
 * of returning false.
 */
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.ServiceContracts.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorbeVex.AuthServer.Core.Services.Validation
{
    public class BasicAuthorizationHeaderParser: IAuthenticationHeaderParser
    {
        public bool TryParse(string authorizationHeader, string scheme, out Dictionary<string, string> headerParameters)
        {
            if (string.IsNullOrEmpty(authorizationHeader)) throw new ArgumentNullException(AuthServerResourceManager.GetResourceString("Exception_AuthHeaderNullOrEmpty"));

            headerParameters = null;

            //Replace the scheme from the string Authorization value.
            authorizationHeader = authorizationHeader.Replace(scheme, string.Empty).Trim();

            //Authorization value is empty return false.
            if (string.IsNullOrEmpty(authorizationHeader)) return false;

            //Decode the Base64 authorization value.
            string base64EncodedString;

            try
            {
                // Text that is not valid Base64 raises FormatException, which the catch below
                // turns into a false result.
                base64EncodedString = Encoding.UTF8.GetString(Convert.FromBase64String(authorizationHeader));
            }
            catch (FormatException fEx)
            {
                return false;
            }
            catch (ArgumentException aEx)
            {
                return false;
            }

            //Decoded string should contains <username>:<password> . seperated by ":"
            var colonIndex = base64EncodedString.IndexOf(':');

            // Only the first colon splits the pair, so the part after it may itself contain
            // colons, and both sides must be non-empty.
            if (colonIndex == -1) return false;

            var secret = base64EncodedString.Substring(0, colonIndex);
            var userInformatio = base64EncodedString.Substring(colonIndex + 1);

            if (string.IsNullOrEmpty(secret) || string.IsNullOrEmpty(userInformatio)) return false;

            string userName = null;

            // A slash in the left part separates identifier from user name: "acme/alice:pw" gives
            // Identifier "acme", UserName "alice" and Secret "pw". Without a slash UserName stays
            // null, and with more slashes only the first two segments are used.
            if (secret.Contains("/"))
            {
                userName = secret.Split('/')[1];
                secret = secret.Split('/')[0];
            }

            headerParameters = new Dictionary<string, string>()
            {
                {"UserName",userName},
                {"Identifier",secret},
                {"Secret",userInformatio}
            };

            if (headerParameters == null || headerParameters.Count < 1)
                return false;

            return true;
        }
    }
}
