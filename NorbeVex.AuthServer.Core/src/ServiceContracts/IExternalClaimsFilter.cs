using NorbeVex.AuthServer.Core.Authorization;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;
using System.Collections.Generic;
using System.Security.Claims;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
    /// <summary>
    /// Implementation of this interface is used to filter incoming claims from external identity providers.
    /// </summary>
    public interface IExternalClaimsFilter
    {
        /// <summary>
        /// Receives the raw claims from the named external provider and returns the subset or
        /// rewrite to be kept.
        /// </summary>
        IEnumerable<Claim> Filter(string provider, IEnumerable<Claim> claims);
    }
}
