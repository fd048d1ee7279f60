/*
 * Validates token endpoint requests for an authorization server. Each call records the client and
 * grant type in a fresh ValidatedTokenRequest and then branches on the grant type. Authorization
 * code requests must pass in-class checks of client flow, code, owning client, expiry and redirect
 * URI before the custom validator sees them. Client credentials and unrecognized grant types go
 * straight to the custom validator, and "password" is rejected. The public property holds the
 * state of the latest call only.
 */
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Models.Tokens;
using NorbeVex.AuthServer.Core.ServiceContracts;
using System;
using System.Threading.Tasks;
using System.Security.Claims;


namespace NorbeVex.AuthServer.Core.Services.Validators
{
    public class TokenRequestValidator : ITokenRequestValidator
    {
        private IAuthorizationCodeService _authZCodeService;
        private IUserService _userService;
        private ICustomRequestValidator _customValidator;

        /// <summary>
        /// Read by the authorization code checks and handed to the custom validator, which sees the
        /// client, grant type and, for code grants, the stored code.
        /// </summary>
        public ValidatedTokenRequest _validatedRequest { get; set; }

        public TokenRequestValidator(IAuthorizationCodeService authZCodeService,
                                        IUserService userService,
                                        ICustomRequestValidator customValidator)
        {
            _validatedRequest = new ValidatedTokenRequest();
            _authZCodeService = authZCodeService; 
            _userService = userService;
            _customValidator = customValidator;
        }

        public async Task<ValidationResult> ValidateTokenRequestAsync(string grantType, string code, string redirectUri, ClientDetail client)
        {
            // Reset so that values from an earlier call cannot leak into this one.
            _validatedRequest = new ValidatedTokenRequest();
            
            if (client == null) throw new ArgumentNullException("client");
            _validatedRequest.Client = client;

            //Validate grant type
            if (String.IsNullOrEmpty(grantType)) return Invalid(TokenErrors.UnsupportedGrantType);
            _validatedRequest.GrantType = grantType;

            ValidationResult result = null;

            //Validate grant type specific parameters  
            switch(grantType)
            {
                case TokenGrantTypes.AuthorizationCode:
                    result = await ValidateAuthorizationCodeRequestAsync(code, redirectUri);
                    //Invoke custom grant type validation
                    
                    if (result.IsError) return result;
                        // The custom validator's result replaces the successful code validation
                        // result, so it has the final say.
                        result = await _customValidator.ValidateTokenRequestAsync(_validatedRequest, _userService);
                    break;

                case TokenGrantTypes.ClientCredentials:
                    //Invoke custom grant type validation
                        return await _customValidator.ValidateTokenRequestAsync(_validatedRequest, _userService);

                // Rejected here without consulting the custom validator.
                case "password":
                            return Invalid(TokenErrors.UnsupportedGrantType);

                // Any other non-empty grant type is judged entirely by the custom validator.
                default:
                        return await _customValidator.ValidateTokenRequestAsync(_validatedRequest, _userService);

            } 

            return result;
        }

        /// <summary>
        /// Requires the client's Flows string to equal Flows.Code formatted with "F", a non-empty
        /// code, and a stored code owned by the same client.
        /// </summary>
        private async Task<ValidationResult> ValidateAuthorizationCodeRequestAsync(string code, string redirectUri)
        {
            //Validate Client Flows
            if (_validatedRequest.Client.Flows != Flows.Code.ToString("F")) return Invalid(TokenErrors.UnauthorizedClient);

            //Validate Code
            if (string.IsNullOrEmpty(code)) return Invalid(TokenErrors.InvalidGrant);

            var authZCode = await _authZCodeService.GetAsync(code);
            if (authZCode == null) return Invalid(TokenErrors.InvalidGrant);

            // A code presented by another client stays stored. Once the owner matches, the code is
            // removed before the expiry and redirect checks, so it is consumed even if they fail.
            if (authZCode.Client.Id != _validatedRequest.Client.Id) return Invalid(TokenErrors.InvalidGrant);

            //Remove Authorization Code
            await _authZCodeService.RemoveAsync(code);

            //Validate expiration
            if (DateTime.UtcNow > authZCode.CreatedOn.AddSeconds(_validatedRequest.Client.AuthorizationCodeLifetime.Value)) return Invalid(TokenErrors.InvalidGrant);

            // Reached only for an unexpired code. With CreatedOn 12:00:00 and a lifetime of 300
            // seconds, any request after 12:05:00 has already returned InvalidGrant.
            _validatedRequest.AuthorizationCode = authZCode;

            //Validate redirect URI
            if (String.IsNullOrEmpty(redirectUri) || !ClientRedirectUriValidator.IsUriMatch(_validatedRequest.AuthorizationCode.RedirectUri, new Uri(redirectUri))) return Invalid(TokenErrors.UnauthorizedClient);
            // Reached only when a non-empty redirect URI matches the one stored with the code.
            return Valid();
        }

        private ValidationResult Invalid(string errorMessage)
        {
            // The true flag marks the result as an error, classed as a client error.
            return new ValidationResult(true, ErrorTypes.Client, errorMessage);
        }

        private ValidationResult Valid()
        {
            return new ValidationResult();
        } 
    }
}
