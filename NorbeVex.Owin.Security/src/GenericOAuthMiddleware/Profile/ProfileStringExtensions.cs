using System;
using System.Net.Mail;

namespace NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile
{
    public static class ProfileStringExtensions
    {
        /// <summary>
        /// True when the whole text is one e-mail address (a user principal name such as
        /// "ann@contoso.com" is); false for null, empty or any other text.
        /// </summary>
        public static bool IsValidEmail(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            try
            {
                return string.Equals(new MailAddress(value).Address, value, StringComparison.OrdinalIgnoreCase);
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
