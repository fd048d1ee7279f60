/*
 * Registers a confidential web OAuth client for a newly inserted tenant, as the post-processing
 * step of the IPostProcessorProvider hooks. Only DoPostProcessorInsert does work; the synchronous
 * activate, delete, insert, permanent-delete and update hooks return true at once. The async
 * insert builds a dynamic client request from the tenant details, the tenant's URL and app
 * settings, then sends it to ClientService.AddClientAsync.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Threading.Tasks;
using System.Web;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Services;
using Newtonsoft.Json;
using NorbeVex.View;
using ApplicationTypes = NorbeVex.Library.ApplicationTypes;
using ClientTypes = NorbeVex.AuthServer.Extensions.Models.ClientTypes;

namespace NorbeVexWebClient.Services
{
    public class TenantPostProcessor : IPostProcessorProvider
    {
        public bool PostProcessorActivate(string referenceId, object entity, params object[] args)
        {
            return true;
        }

        public bool PostProcessorDelete(string referenceId, object entity, params object[] args)
        {
            return true;
        }

        public bool PostProcessorInsert(string referenceId, object entity, params object[] args)
        {
            return true;
        }
        /// <summary>
        /// Builds the client request from the TenantDetails entity and the referenceId, then awaits
        /// the client service; it returns true on every path that reaches a return.
        /// </summary>
        public async Task<bool> DoPostProcessorInsert(string referenceId, object entity, params object[] args)
        {
            var tenantDetails = entity as TenantDetails;
            Tenant parent = null;
            if (args != null && args.Length > 0)
            {
                parent = args[0] as Tenant;

            }
            // A tenant without a URL gets no client, and the caller still sees success.
            if (string.IsNullOrEmpty(tenantDetails.URL))
            {
                return true;
            }
            string baseUrl = null;
            if (!string.IsNullOrEmpty(tenantDetails.URL))
                baseUrl = tenantDetails.URL;
            else
            {
                var uriBuilder = new UriBuilder
                {
                    Scheme = HttpContext.Current.Request.Url.Scheme,
                    Host = HttpContext.Current.Request.Url.Host
                };
                if (ConfigHelper.UsePortNumberinUri)
                    uriBuilder.Port = HttpContext.Current.Request.Url.Port;
                baseUrl = uriBuilder.ToString();
            }

            // The request is an ExpandoObject, so its members are set dynamically and passed as
            // one object to AddClientAsync.
            dynamic clientRequest = new ExpandoObject();
            clientRequest.Id = Guid.NewGuid();
            // referenceId must parse as a Guid; Guid.Parse throws here, outside the try, so that
            // exception reaches the caller.
            clientRequest.TenantId = Guid.Parse(referenceId);
            clientRequest.Name = string.Format(CultureInfo.InvariantCulture, "{0} client", tenantDetails.TenantName);
            clientRequest.Description = string.Format(CultureInfo.InvariantCulture, "{0} client", tenantDetails.TenantName);
            clientRequest.Secret = new PasswordGenerator().GeneratePassword(32);
            clientRequest.LogoUri = null;
            // The "F" format writes the enum member's name rather than its number.
            clientRequest.ApplicationTypes = ApplicationTypes.Web.ToString("F");
            clientRequest.ClientType = ClientTypes.Confidential.ToString("F");
            clientRequest.RequireConsent = AppSettingHelper.IsClientRequiringConsent();
            clientRequest.AllowRememberConsent = AppSettingHelper.IsClientConsentRememberable();
            clientRequest.Flows = "Code";

            var callbackUris = new List<string>();
            // TrimEnd avoids a double slash: "host/app/" and "host/app" both give "host/app/"
            // followed by the configured callback segments.
            callbackUris.Add(baseUrl.TrimEnd('/') + "/" + AppSettingHelper.GetCallbackSegments());
            // Redirect URIs are sent as a JSON array string holding the single callback URI.
            clientRequest.RedirectUris = JsonConvert.SerializeObject(callbackUris);
            clientRequest.SigningKeyType = "Default";
            
            //accessible tokens validity timespan
            clientRequest.IdentityTokenLifetime = 0;
            clientRequest.AccessTokenLifetime = 0;
            clientRequest.RefreshTokenLifetime = 0;
            clientRequest.AuthorizationCodeLifetime = 0;

            clientRequest.ScopeRestrictions = null;

            clientRequest.AccessTokenType = "JWT";

            clientRequest.CreatedBy = UserIdentity.UserId;
            clientRequest.CreatedOn = DateTime.UtcNow;
            clientRequest.Status = true;

            // Any failure from the client service is logged through ExceptionService and
            // swallowed, so the insert still returns true.
            try
            {
                string clientResponseString = await ClientService.AddClientAsync(clientRequest);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, "GlobalExceptionLogger");
            }
            return true;
        }

        public bool PostProcessorPermanentDelete(string referenceId, object entity, params object[] args)
        {
            return true;
        }

        public bool PostProcessorUpdate(string referenceId, object entity, params object[] args)
        {
            return true;
        }
    }
}
