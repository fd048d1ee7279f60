using NorbeVex.AuthServer.Core.Authorization;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Models.Tokens;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
    /// <summary>
    /// Extensibilty point to check custom things in the authorize request
    /// </summary>
    public interface ICustomRequestValidator
    {
        /// <summary>
        /// Custom validation logic for the authorize request.
        /// </summary>
        Task<ValidationResult> ValidateAuthorizeRequestAsync(ValidatedAuthorizeRequest request, IUserService userService);
        /// <summary>
        /// Runs on the token request, after the standard checks, with the user service available
        /// for lookups.
        /// </summary>
        Task<ValidationResult> ValidateTokenRequestAsync(ValidatedTokenRequest request, IUserService userService);
    }
}
