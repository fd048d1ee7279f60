/*
 * Options for the admin middleware; the flag admits only the product admin tenant.
 */
using System.Web.Http;

namespace NorbeVex.AuthServer.Core.Middlewares
{
    public class AdminAuthenticationOptions
    {
        public bool IsISVAdminAuthenticationEnabled { get; set; }
    }
}
