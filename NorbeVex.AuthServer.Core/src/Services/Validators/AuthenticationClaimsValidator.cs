/*
 * Holds a claims check whose ValidatedClaims method ignores the principal it is given and returns
 * null, so callers receive no claim list from it.
 */
using System.Collections.Generic;
using System.IdentityModel;
using System.IdentityModel.Tokens;
using System.Security.Claims;
using NorbeVex.Library.Helpers;
using System.Security.Authentication;
using NorbeVex.AuthServer.Core.Models.Status;
using NorbeVex.ServiceContracts.UserManagement;
using NorbeVex.Library;

namespace NorbeVex.AuthServer.Core.Services.Validators
{
    public class AuthenticationClaimsValidator
    {
        public List<Claim> ValidatedClaims(ClaimsPrincipal principal)
        {
            return null;
        }
    }
}
