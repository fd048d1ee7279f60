/*
 * Issues and reads API tokens in the form "Token " plus base64. The payload is JSON holding the
 * tenant, user name, issue time and expiry, protected with MachineKey under a fixed purpose
 * string. GetToken and ValidateToken must use the same purpose string and encoding.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using System.Web.Configuration;
using System.Web.Security;
using NorbeVex.Library;

namespace NorbeVex.View.WebApi
{
    public static class ApiTokenHelper
    {
        private static AuthenticationSection section = WebConfigurationManager.GetWebApplicationSection("system.web/authentication") as AuthenticationSection;

        private const string TokenPurpose = "NorbeVex.View.WebApi.ApiToken";

        public static string GetToken(string tenant_id, string username)
        {
            var timeout = section.Forms.Timeout;
            // The lifetime follows the forms authentication timeout, e.g. 30 minutes gives expires
            // = issued + 30; a zero timeout falls back to 10 minutes.
            var minutes = timeout.TotalMinutes != 0 ? timeout.TotalMinutes : 10;
            // Non-ASCII characters are escaped, so the JSON is pure ASCII and survives the
            // ISO-8859-1 byte conversion unchanged.
            string token = JsonConvert.SerializeObject(new { tenant_id, username, issued = DateTime.Now, expires = DateTime.Now.AddMinutes(minutes) }, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
            var encoding = Encoding.GetEncoding("iso-8859-1");
            return "Token " + Convert.ToBase64String(MachineKey.Protect(encoding.GetBytes(token), TokenPurpose));

        }

        public static bool ValidateToken(string token, out string tenant_id, out string username, out bool expired)
        {
            tenant_id = null;
            username = null;
            expired = false;
            if (string.IsNullOrEmpty(token) || (token.Length> 6 && !token.StartsWith("Token ")))
            {
                return false;
            }
            try
            {
                // The leading space left after the cut is ignored by Convert.FromBase64String.
                token = token.Substring(5, token.Length - 5);
                byte[] payload = MachineKey.Unprotect(Convert.FromBase64String(token), TokenPurpose);
                if (payload == null)
                    return false;
                dynamic result = JsonConvert.DeserializeObject(Encoding.GetEncoding("iso-8859-1").GetString(payload));
                tenant_id = result.tenant_id;
                username = result.username;
                // An expired token still returns true; callers must check the expired flag
                // themselves.
                if (result.expires < DateTime.Now)
                    expired = true;
                return true;
            }
            catch (Exception ex)
            {
                // Bad base64, tampered data or malformed JSON end here and yield false, with the
                // outputs left at their defaults.
                ExceptionService.HandleException(ex);
            }
            return false;
        }

    }
}
