/*
 * Declares claim transformation over OWIN contexts. TransformClaims takes a context along with the
 * options of its authentication middleware, and GetAdditionalClaimsFromContext returns further
 * claims from a context.
 */
using Microsoft.Owin.Security.Provider;
using System.Collections.Generic;
using System.Security.Claims;

namespace NorbeVex.AuthServer.Core.Contracts.Claims
{
    public interface IClaimsTransformer
    {
        void TransformClaims<T, U>(T baseContext, U authenticationOptions) where T : BaseContext where U : Microsoft.Owin.Security.AuthenticationOptions;
        List<Claim> GetAdditionalClaimsFromContext<T>(T baseContext) where T : BaseContext;
    }
}
