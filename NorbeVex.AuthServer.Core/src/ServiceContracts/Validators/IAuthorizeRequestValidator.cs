/*
 * Validates an authorize request built from raw name-value parameters, then validates its client
 * as a separate step. The validated request is exposed as a settable property.
 */
using NorbeVex.AuthServer.Core.Authorization;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.ServiceContracts.Validators
{
    /// <summary>
    /// Validates the authorize request
    /// </summary>
    public interface IAuthorizeRequestValidator
    {
        ValidatedAuthorizeRequest authorizeRequest { get; set; }
        Task<ValidationResult> ValidateRequest(NameValueCollection parameters);
        Task<ValidationResult> ValidateClientAsync(ValidatedAuthorizeRequest authRequest);
    }
}
