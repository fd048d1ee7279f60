using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using NorbeVex.Library;
using NorbeVex.AuthServer.Core.ServiceContracts;

namespace NorbeVex.AuthorizationServer.Filters
{
    /// <summary>
    /// Lets an action run only for a registered client that names itself with its id and secret
    /// (HTTP Basic, "client_id:client_secret"), as applications that sign their users in by a
    /// form post do.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public sealed class AuthorizeClientActionFilter : ActionFilterAttribute
    {
        public override async Task OnActionExecutingAsync(HttpActionContext actionContext, CancellationToken cancellationToken)
        {
            var header = actionContext.Request.Headers.Authorization;
            string clientId = null, secret = null;
            if (header != null && "Basic".Equals(header.Scheme, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(header.Parameter))
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter)).Split(new[] { ':' }, 2);
                if (pair.Length == 2)
                {
                    clientId = pair[0];
                    secret = pair[1];
                }
            }

            var client = string.IsNullOrEmpty(clientId) ? null : await ServiceLocator.Resolve<IClientService>().GetAsync(clientId);
            if (client == null || !string.Equals(client.Secret, secret, StringComparison.Ordinal))
            {
                actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized);
            }
        }
    }
}
