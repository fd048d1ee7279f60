/*
 * Defines a Web API controller derived from CelloApiController with one action bound to the route
 * signin-genericoauth2.
 */
using NorbeVex.AuthorizationServer.Localization;
using NorbeVex.AuthServer.Core.Extensions;
using System.Web.Http;

namespace NorbeVex.AuthorizationServer.Controllers
{
    public class ErrorController : CelloApiController
    {
        [Route("signin-genericoauth2")]
        public IHttpActionResult Error()
        {
            return null;
        }
    }
}
