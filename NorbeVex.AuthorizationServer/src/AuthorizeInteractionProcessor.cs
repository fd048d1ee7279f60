/*
 * Decides in two steps whether an authorization request must stop for the user: ProcessLogin asks
 * for a sign-in first, then ProcessConsentAsync asks for consent or records one. An empty
 * InteractionResponse means no interaction is needed.
 */
using System.Security.Claims;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Authorization;
using NorbeVex.AuthServer.Core.Models.Authorization;
using NorbeVex.AuthServer.Core.Models.Consents;
using NorbeVex.AuthServer.Core.Models.Response;
using NorbeVex.AuthServer.Core.ServiceContracts;
using NorbeVex.Library;

namespace NorbeVex.AuthorizationServer
{
    /// <summary>
    /// Decides what an authorization request needs from the user before a code is issued: a
    /// sign-in when nobody (or someone of another company) is signed in, or asked for it; then
    /// the consent to the requested scopes when the client wants it and none is stored.
    /// </summary>
    public class AuthorizeInteractionProcessor
    {
        private readonly IConsentService _consentService;

        public AuthorizeInteractionProcessor()
        {
            _consentService = ServiceLocator.Resolve<IConsentService>();
        }

        public InteractionResponse ProcessLogin(ValidatedAuthorizeRequest request, ClaimsPrincipal user)
        {
            var signedIn = user != null && user.Identity != null && user.Identity.IsAuthenticated;
            var companyClaim = signedIn ? user.FindFirst("company_code") : null;
            // A signed-in user is from another company only when the company_code claim and the
            // request's company code both exist and differ ignoring case; e.g. acme and ACME
            // match, and a missing claim never forces a new sign-in.
            var otherCompany = companyClaim != null && !string.IsNullOrEmpty(request.CompanyCode) && !companyClaim.Value.EqualsIgnoreCase(request.CompanyCode);

            // A login prompt mode forces the login page even for a matching signed-in user.
            if (signedIn && !otherCompany && !"login".EqualsIgnoreCase(request.PromptMode))
            {
                return new InteractionResponse();
            }

            // The login hint comes straight from the raw request parameters and is null when there
            // are none.
            return new InteractionResponse
            {
                IsLogin = true,
                TenantId = request.TenantId,
                AuthContext = new CelloAuthorizationContext
                {
                    ClientId = request.ClientId,
                    CompanyCode = request.CompanyCode,
                    UILocales = request.UiLocales,
                    LoginHint = request.Raw == null ? null : request.Raw.Get("login_hint")
                }
            };
        }

        public async Task<InteractionResponse> ProcessConsentAsync(ValidatedAuthorizeRequest request, UserConsent consent)
        {
            // A consent the user has just given ends this step; it is stored only when the user
            // allowed storage.
            if (consent != null)
            {
                if (consent.IsConsentStorageAllowed)
                {
                    await _consentService.AddAsync(consent);
                }

                return new InteractionResponse();
            }

            // Clients that do not require consent skip the stored-consent lookup, because the &&
            // short-circuits.
            var required = request.Client.RequireConsent
                && await _consentService.RequiresConsentAsync(request.Client, request.TenantId, request.Subject, request.RequestedScopes);

            return new InteractionResponse { IsConsent = required, TenantId = request.TenantId };
        }
    }
}
