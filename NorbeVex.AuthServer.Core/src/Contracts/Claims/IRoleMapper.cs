/*
 * Declares mapping of one claim to another, and of a list of source role names to a list of target
 * names.
 */
using Microsoft.Owin.Security.Provider;
using System.Collections.Generic;
using System.Security.Claims;

namespace NorbeVex.AuthServer.Core.Contracts.Claims
{
    public interface IRoleMapper
    {
        Claim MapClaim(Claim SourceClaim);
        List<string> MapRoles(List<string> sourceRole);
    }
}
