/*
 * Declares asynchronous resolution of an endpoint URI by endpoint type and company code.
 */
using NorbeVex.Owin.Security.GenericOAuth2Authentication;
using NorbeVex.Owin.Security.GenericOAuthMiddleware.Provider;
using System;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Contracts.Clients
{
    [System.CLSCompliant(false)]
    public interface IClientEndpointResolver
    {
        /// <summary>
        /// When mode is omitted it is default(OperationalMode), the enum's zero value.
        /// </summary>
        Task<Uri> ResolveEndpointUri(EndpointUriTypes uriType, string companyCode, OperationalMode mode = default(OperationalMode));        
    }
}
