/*
 * OWIN middleware that guards admin endpoints with Basic authentication. It parses the
 * Authorization header through the resolved IAuthenticationHeaderParser into AdminCredentials,
 * then checks in order: the header is present and well formed, the client id is valid if set, the
 * tenant is the product admin tenant when ISV admin authentication is on, at least one identifier
 * is present, and the tenant secret is valid if a tenant is set. Any failure writes a 401 with a
 * resource message and ends the request. Only a request that passes every check reaches the next
 * middleware. The validators and the parser are created once per middleware instance and shared
 * across requests.
 */
using System;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.ServiceContracts.Validation;
using NorbeVex.AuthServer.Core.ServiceContracts.Validators;
using NorbeVex.AuthServer.Core.Services.Serializers;
using NorbeVex.AuthServer.Core.Services.Validation;
using NorbeVex.Library;
using NorbeVex.Library.Encryption;
using NorbeVex.ServiceContracts.AccessControlManagement;
using Microsoft.Owin;

namespace NorbeVex.AuthServer.Core.Middlewares
{
    public class AdminAuthenticationMiddleware : OwinMiddleware
    {
        /// <summary>
        /// The validators, the header parser and the options are set once in Init and then only
        /// read by Invoke.
        /// </summary>
        private IAuthenticationValidator _tenantValidator;
        private IAuthenticationValidator _clientValidator;
        private IAuthenticationHeaderParser _authHeaderProcessor;
        private AdminAuthenticationOptions _options;

        public AdminAuthenticationMiddleware(OwinMiddleware next, AdminAuthenticationOptions options) : base(next)
        {
            Init(options);
        }

        public override async Task Invoke(IOwinContext context)
        {
            AdminCredentials authInfo = null;
            try
            {
                authInfo = ParseBasicAuthenticationScheme(context.Request.Headers.Get("Authorization"));
            }
            catch (ArgumentNullException argNullException)
            {
                Task.Run(() => NorbeVex.Library.ExceptionService.HandleException(argNullException, "AuthServerLogger"));

                authInfo = new AdminCredentials
                {
                    IsPresent = false
                };
            }

            //validate authInfo result.
            if (authInfo == null || !authInfo.IsPresent || authInfo.IsMalformed)
            {
                // A missing header, a parse failure and a malformed header all get the same 401
                // and message.
                context.Response.StatusCode = 401;

                await context.Response
                    .WriteAsync(AuthServerResourceManager.GetResourceString("Exception_AuthHeaderNullOrEmpty"))
                   .ConfigureAwait(continueOnCapturedContext: false);

                return;
            }

            if (!string.IsNullOrEmpty(authInfo.ClientId))
            {
                // The ISV flag from the options is passed through, so the validator can apply its
                // own admin rules.
                if (!await _clientValidator
                            .Validate(authInfo.ClientId, authInfo.Secret, _options.IsISVAdminAuthenticationEnabled)
                            .ConfigureAwait(continueOnCapturedContext: false))
                {
                    context.Response.StatusCode = 401;
                    await context.Response.WriteAsync(AuthServerResourceManager.GetResourceString("Exception_ClientIdentifierInvalid"))
                           .ConfigureAwait(continueOnCapturedContext: false);

                    return;
                }
            }

            if (_options.IsISVAdminAuthenticationEnabled)
            {
                // With ISV admin authentication on, only the product admin tenant may continue,
                // compared case-insensitively. This check runs before the tenant secret is
                // verified.
                if (!authInfo.TenantId.Equals(ProductAdminConstants.ProductAdminTenantId, StringComparison.OrdinalIgnoreCase))
                {
                    context.Response.StatusCode = 401;
                    await context.Response.WriteAsync(AuthServerResourceManager.GetResourceString("Exception_ClientIdentifierInvalid"))
                           .ConfigureAwait(continueOnCapturedContext: false);

                    return;
                }
            }

            // This rejects credentials that parsed successfully but carry no tenant and no client
            // identifier.
            if (string.IsNullOrEmpty(authInfo.TenantId) && string.IsNullOrEmpty(authInfo.ClientId))
            {
                context.Response.StatusCode = 401;

                await context.Response
                    .WriteAsync(AuthServerResourceManager.GetResourceString("Exception_ClientIdentifierInvalid"))
                    .ConfigureAwait(continueOnCapturedContext: false);

                return;
            }

            if (!string.IsNullOrEmpty(authInfo.TenantId))
            {
                // The secret from the header is checked against the tenant identifier.
                if (!await _tenantValidator
                        .Validate(authInfo.TenantId, authInfo.Secret, _options.IsISVAdminAuthenticationEnabled)
                        .ConfigureAwait(continueOnCapturedContext: false))
                {
                    context.Response.StatusCode = 401;

                    await context.Response
                        .WriteAsync(AuthServerResourceManager.GetResourceString("Exception_ClientIdentifierInvalid"))
                     .ConfigureAwait(continueOnCapturedContext: false);

                    return;
                }
            }

            // The request is forwarded only after every check has passed. ConfigureAwait(false)
            // means the rest of the method does not resume on the captured context.
            await Next.Invoke(context).ConfigureAwait(continueOnCapturedContext: false);
        }

        private void Init(AdminAuthenticationOptions options)
        {
            // Both validators are built here rather than resolved, so every request uses these
            // same instances.
            _tenantValidator = new TenantAuthenticationValidator(null, null);
            _clientValidator = new ClientDetailsValidator();

            _authHeaderProcessor = ServiceLocator.Resolve<IAuthenticationHeaderParser>();
            _options = options;
        }

        /// <summary>
        /// Factory for failed credentials. IsPresent is always false, and IsMalformed is the
        /// argument, so Invoke rejects the result with a 401 either way.
        /// </summary>
        private Func<bool, AdminCredentials> Invalid = (isMalFormed) =>
        {
            return new AdminCredentials()
            {
                IsPresent = false,
                IsMalformed = isMalFormed
            };
        };

        private AdminCredentials ParseBasicAuthenticationScheme(string headerParameter)
        {
            var authResult = new System.Collections.Generic.Dictionary<string, string>();
            // The out parameter replaces the empty dictionary. Any header the parser rejects for
            // the "basic" scheme is reported as malformed.
            if (!_authHeaderProcessor.TryParse(headerParameter, "basic", out authResult))
            {
                return Invalid(true);
            }

            // The header's identifier becomes TenantId. Both keys are read with the indexer, so
            // the parser's result must contain "Identifier" and "Secret".
            return new AdminCredentials
            {
                TenantId = authResult["Identifier"],
                Secret = authResult["Secret"],
                IsPresent = true,
                IsMalformed = false,
                Type = "Basic"
            };
        }
    }
}
