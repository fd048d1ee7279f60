/*
 * Cookie middleware options add no members, so only the inherited logger applies.
 */
using NorbeVex.Security.Options;
using Microsoft.Owin;
using Microsoft.Owin.Logging;

namespace NorbeVex.Security.Options.CookieAuthentication
{
    public class CelloCookieAuthenticationOptions : CelloMiddlewareOptions
    { }
}
