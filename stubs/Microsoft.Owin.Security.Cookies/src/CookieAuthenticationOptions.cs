// Stand-in for Microsoft.Owin.Security.Cookies.CookieAuthenticationOptions: the settings of the
// cookie that carries a signed-in identity.
using System;
using Microsoft.Owin.Security.Infrastructure;

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationOptions : AuthenticationOptions
    {
        private string _cookieName;

        public CookieAuthenticationOptions()
            : base("Cookies")
        {
            ReturnUrlParameter = "ReturnUrl";
            ExpireTimeSpan = TimeSpan.FromDays(14);
            SlidingExpiration = true;
            CookiePath = "/";
            CookieHttpOnly = true;
            SystemClock = new SystemClock();
        }

        /// <summary>".AspNet." and the authentication type unless set.</summary>
        public string CookieName
        {
            get { return _cookieName ?? ".AspNet." + AuthenticationType; }
            set { _cookieName = value; }
        }

        public string CookieDomain { get; set; }

        public string CookiePath { get; set; }

        public bool CookieHttpOnly { get; set; }

        public TimeSpan ExpireTimeSpan { get; set; }

        public bool SlidingExpiration { get; set; }

        /// <summary>Where an unauthenticated (401) request of this type is redirected.</summary>
        public PathString LoginPath { get; set; }

        public string ReturnUrlParameter { get; set; }

        public ISecureDataFormat<AuthenticationTicket> TicketDataFormat { get; set; }

        public ISystemClock SystemClock { get; set; }
    }
}
