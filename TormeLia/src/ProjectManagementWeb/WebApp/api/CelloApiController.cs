using System;
using System.Web.Http;
using NorbeVex.Library;

namespace ProjectManagementWeb.WebApp.api
{
    /// <summary>
    /// Base of the REST API controllers: the caller's tenant and user are those the Web API
    /// authentication handler signed in on the current principal.
    /// </summary>
    public abstract class CelloApiController : ApiController
    {
        protected Guid TenantId
        {
            get { return Guid.Parse(UserIdentity.TenantID); }
        }

        protected Guid UserId
        {
            get { return Guid.Parse(UserIdentity.UserId); }
        }
    }
}
