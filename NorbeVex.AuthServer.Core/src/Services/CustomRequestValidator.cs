using NorbeVex.AuthServer.Core.Authorization;
using NorbeVex.AuthServer.Core.Models.Tokens;
using NorbeVex.AuthServer.Core.ServiceContracts;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Services
{
    /// <summary>
    /// A Service to implement custom request validation for AuthorizeRequest and TokenRequest. This interface allows authorization server implementations to implement 
    /// additional validation (over and above the validation that is already happening in the other stages of the request processing), apply any additional validation restrictions
    /// and provide a validation result indicating the reason if the request fails.
    /// </summary>
    public class CustomRequestValidator : ICustomRequestValidator
    {
        /// <summary>
        /// Has no await, so it completes synchronously; the returned result uses the parameterless
        /// constructor, meaning IsError is false and every authorize request passes this stage.
        /// </summary>
        public async Task<ValidationResult> ValidateAuthorizeRequestAsync(ValidatedAuthorizeRequest request, IUserService userService)
        {
            //Custom Validation extension point -  apply any additional validation in this method. Return a ValidationResult indicating the error and reason when validation fails.
            return new ValidationResult();
        }

        /// <summary>
        /// Same as the authorize hook: no await, and the default ValidationResult marks every token
        /// request as valid until checks are added here.
        /// </summary>
        public async Task<ValidationResult> ValidateTokenRequestAsync(ValidatedTokenRequest request, IUserService userService)
        {
            //Custom Validation extension point -  apply any additional validation in this method. Return a ValidationResult indicating the error and reason when validation fails.
            return new ValidationResult();
        }
    }
}
