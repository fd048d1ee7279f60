/*
 * Reads authentication-related values from OWIN request headers and parses Basic credentials. The
 * checks build on each other: the Bearer and Basic checks first require an Authorization header,
 * and each token getter returns the raw header only when its matching check passes. Every header
 * method treats a null or empty dictionary as absent and returns false or null.
 * TryParseAuthorizationHeader works on the raw header string and decodes base64 credentials in a
 * code page the caller chooses.
 */
using Microsoft.Owin;
using System;
using System.Text;

namespace NorbeVex.Security.Helpers
{
    public static class RequestHeaderHelpers
    {
        private const string AuthorizationHeaderScheme = "Authorization";
        private const string SessionTenantIdHeader = "SessionTenantId";

        public static bool HasAuthorizationHeader(this IHeaderDictionary headerDictionary)
        {
            // A dictionary with zero entries is answered without a lookup; the same guard opens
            // every header method here.
            if (headerDictionary == null || headerDictionary.Count < 1)
            {
                return false;
            }

            return headerDictionary.ContainsKey(AuthorizationHeaderScheme);
        }

        public static bool HasBearerAuthorizationHeader(this IHeaderDictionary headerDictionary)
        {
            if (headerDictionary == null || headerDictionary.Count < 1)
            {
                return false;
            }

            if (!headerDictionary.HasAuthorizationHeader())
            {
                return false;
            }

            // The prefix test is case-sensitive, so a header of "bearer abc" is not treated as
            // Bearer.
            return headerDictionary[AuthorizationHeaderScheme].StartsWith("Bearer");
        }

        public static bool HasBasicAuthorizationHeader(this IHeaderDictionary headerDictionary)
        {
            if (headerDictionary == null || headerDictionary.Count < 1)
            {
                return false;
            }

            if (!headerDictionary.HasAuthorizationHeader())
            {
                return false;
            }

            // Also case-sensitive, unlike the "Basic" test in TryParseAuthorizationHeader, which
            // ignores case.
            return headerDictionary[AuthorizationHeaderScheme].StartsWith("Basic");
        }

        public static string GetBearerToken(this IHeaderDictionary headerDictionary)
        {
            if (headerDictionary == null || headerDictionary.Count < 1)
            {
                return null;
            }
            
            if (!headerDictionary.HasBearerAuthorizationHeader())
            {
                return null;
            }

            // The scheme prefix is not stripped: a header of "Bearer abc" is returned as "Bearer
            // abc".
            return headerDictionary[AuthorizationHeaderScheme];
        }

        public static string GetBasicAuthenticationToken(this IHeaderDictionary headerDictionary)
        {
            if (headerDictionary == null || headerDictionary.Count < 1)
            {
                return null;
            }

            if (!headerDictionary.HasBasicAuthorizationHeader())
            {
                return null;
            }

            // Returns the full header including "Basic ", which is the form
            // TryParseAuthorizationHeader expects.
            return headerDictionary[AuthorizationHeaderScheme];
        }

        public static string GetSessionTenantId(this IHeaderDictionary headerDictionary)
        {
            if (headerDictionary != null && headerDictionary.Count > 0 && headerDictionary.ContainsKey(SessionTenantIdHeader))
            {
                // Returns the header value unchanged, or null if the header is absent.
                return headerDictionary[SessionTenantIdHeader];
            }

            return null;
        }

        /// <summary>
        /// Both out values are set to empty strings first, so they are defined on every false
        /// return.
        /// </summary>
        public static bool TryParseAuthorizationHeader(this string authHeader, int codePage, out string user, out string password)
        {
            user = string.Empty;
            password = string.Empty;

            if (string.IsNullOrEmpty(authHeader) || !authHeader.StartsWith("Basic", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Only a FormatException from the base64 decode is caught below; an exception from an
            // unknown code page here propagates to the caller.
            var encoding = Encoding.GetEncoding(codePage);
            // Skips the six characters "Basic " (five letters plus the separator) to reach the
            // base64 part.
            var encodedCredentials = authHeader.Substring(6);
            string credentialData;
            try
            {
                credentialData = encoding.GetString(Convert.FromBase64String(encodedCredentials));
            }
            catch (FormatException)
            {
                return false;
            }
            // Splits at the first colon only, so passwords may contain colons: "user:pa:ss" gives
            // user "user" and password "pa:ss".
            var credentialParts = credentialData.Split(new[] { ':' }, 2);

            // A missing colon, an empty user ("":"pass") or an empty password ("user:") all fail.
            if (credentialParts.Length != 2 || string.IsNullOrEmpty(credentialParts[0]) || string.IsNullOrEmpty(credentialParts[1]))
            {
                return false;
            }

            user = credentialParts[0];
            password = credentialParts[1];
            return true;
        }
    }
}
