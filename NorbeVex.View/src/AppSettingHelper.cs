namespace NorbeVex.View
{
    using System.Configuration;

    /// <summary>
    /// Settings of the web application that its pages and OWIN start read.
    /// </summary>
    public static class AppSettingHelper
    {
        private const string AuthServerURI = "AuthServerURI";

        /// <summary>
        /// The authorization server's base address (the AuthServerURI setting, the one the
        /// authorization server's extensions read), ending with "/" so endpoint paths can follow it.
        /// </summary>
        public static string GetAuthServerUri()
        {
            return ConfigurationManager.AppSettings[AuthServerURI];
        }

        /// <summary>
        /// Lifetime in seconds of the sign-in cookie when the token names none (CookieTimeout
        /// setting; 3600 when it is missing).
        /// </summary>
        public static long GetCookieTimeout()
        {
            long timeout;
            return long.TryParse(ConfigurationManager.AppSettings["CookieTimeout"], out timeout) ? timeout : 3600;
        }

        /// <summary>
        /// Whether a client registered for a tenant asks users for consent (ClientRequireConsent).
        /// </summary>
        public static bool IsClientRequiringConsent()
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings["ClientRequireConsent"], out value) && value;
        }

        /// <summary>
        /// Whether users may have such a client remember their consent (ClientAllowRememberConsent).
        /// </summary>
        public static bool IsClientConsentRememberable()
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings["ClientAllowRememberConsent"], out value) && value;
        }

        /// <summary>
        /// The path under the client's address that the authorization server calls back
        /// (AuthorizationCallbackUriSegment, the setting the server reads too).
        /// </summary>
        public static string GetCallbackSegments()
        {
            return ConfigurationManager.AppSettings["AuthorizationCallbackUriSegment"];
        }

        /// <summary>
        /// The day of the month on which billing periods start (BillingLogicalStartDay; 1 when it
        /// is missing): a tenant's billing type may change only on that day.
        /// </summary>
        public static int BillingLogicalStartDay
        {
            get
            {
                int day;
                return int.TryParse(ConfigurationManager.AppSettings["BillingLogicalStartDay"], out day) ? day : 1;
            }
        }
    }
}
