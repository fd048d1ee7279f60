using System;
using NorbeVex.AuthServer.Core.Models.Consents;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthServer.Core.Extensions;
using NorbeVex.AuthServer.Core.Results;
using NorbeVex.Library;
using NorbeVex.AuthServer.Core.ServiceContracts;
using System.Net.Http;
using System.Net;
using NorbeVex.AuthServer.Core.Contracts.Metadata;
using NorbeVex.AuthServer.Core.Ancilliary;
using System.Configuration;
using System.Globalization;
using System.Linq;
using NorbeVex.AuthServer.Core.SettingsManagement.Models;
using NorbeVex.AuthorizationServer.Localization;

namespace NorbeVex.AuthorizationServer.Controllers
{
    [RoutePrefix("meta")]
    public class MetadataController : CelloApiController
    {
        private readonly IConsentService _consentService;
        /// <summary>
        /// These are static, so they are shared by every controller instance. Each is read from app
        /// settings only while still null or empty, so a missing setting is read again on every
        /// construction.
        /// </summary>
        private static string _logoImgFolderPath;
        private static string _logoImgName;
        public MetadataController()
        {
            // This is resolved per controller instance, since Web API creates a new controller for
            // each request.
            _consentService = ServiceLocator.Resolve<IConsentService>();
            if(string.IsNullOrEmpty(_logoImgFolderPath))
            {
                _logoImgFolderPath = ConfigurationManager.AppSettings["LogoImageFolderPath"];
            }
            if (string.IsNullOrEmpty(_logoImgName))
            {
                _logoImgName = ConfigurationManager.AppSettings["DefaultLogo"];
            }
        }

        /// <summary>
        /// Gets the available authentication providers (identity providers) which can be used to authenticate the users.
        /// </summary>
        /// 
        /// <returns type="IHttpActionResult">An instance of IHttpActionResult interface. A success result would have a Content type of List{AuthenticationProvider}, an Error result would contain the error in the format of ApiDataResult.</returns>
        /// 
        /// <remarks>Results of GET request.</remarks>
        [Route("getproviders", Name = "GetAuthenticationProviders")]
        public async Task<IHttpActionResult> GetAuthenticationProviders()
        {
            try 
            { 
                var authTypeProviders = await _consentService.GetAuthenticationProviders();

                // A null or empty result returns a message string instead of a list, so callers
                // must check the content type as well as the status.
                if (authTypeProviders == null || authTypeProviders.Count < 1)
                {
                    return new ResponseContentResult<string>(AuthenticationResource.e_AuthenticationTypesFound);
                }

                // Only the providers are returned; the dictionary keys are dropped.
                return new ResponseContentResult<List<AuthenticationProvider>>(authTypeProviders.Values.ToList());
            }
            catch (SubjectDetailException exception)
            {
                // Logging runs in the background and is not awaited, so the response does not wait
                // for it and its outcome is never observed.
                Task.Run(() => { return ExceptionService.HandleException(exception, "AuthServerLogger"); });
                return new ResponseContentResult<string>(AuthenticationResource.ex_AuthTypeFetchFailed);
            }
        }

        /// <summary>
        /// Gets the authentication types for the specified authentication provider (identity provider).
        /// </summary>
        /// 
        /// <param name="providerId" required="false" paramUsage="client">An optional parameter which represents the authentication provider GUID. For e.g. for authenticating users using SAML federation, pass the GUID corresponding to the metadata uri for a specific SAML provider.</param>
        /// 
        /// <returns type="IHttpActionResult">An instance of IHttpActionResult interface. A success result would have a Content type of Dictionary{string, Dictionary{string, string}}, an Error result would contain the error in the format of ApiDataResult.</returns>
        /// 
        /// <remarks>Results of GET request.</remarks>
        /// 
        /// <example>
        /// //The following example demonstrates the use of this API in a GET request using standard static HttpClient class.
        /// using (HttpResponseMessage response = httpClient.GetAsync("l/api/meta/gettypes").Result)
        /// {
        ///     string content = response.Content.ReadAsStringAsync().Result;
        ///}
        /// </example>
        [Route("gettypes/{providerId?}", Name = "GetAuthenticationTypesForProvider")]
        public async Task<IHttpActionResult> GetAuthenticationTypesForProvider(string providerId = null)
        {
            try
            {
                Dictionary<string, AuthenticationType> authenticationTypesForAuthProvider = null;

                // An empty string is handled the same as an omitted providerId.
                if (!string.IsNullOrEmpty(providerId))
                {
                    authenticationTypesForAuthProvider = await _consentService.GetAuthenticationTypesAsync(new[] { providerId });
                }
                else
                {
                    authenticationTypesForAuthProvider = await _consentService.GetAuthenticationTypesAsync((string[])null);
                }
                // Keys are added lowercased but looked up with the raw id string, so the
                // case-insensitive comparer is what makes these lookups hit the entries added
                // below. Dropping it could throw on repeated providers or turn the type check into
                // a miss.
                var availableAuthProviderTypes = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, AuthenticationType> entry in authenticationTypesForAuthProvider)
                {
                    if (!availableAuthProviderTypes.ContainsKey(entry.Value.ProviderId.ToString()))
                    {
                        availableAuthProviderTypes.Add(entry.Value.ProviderId.ToString().ToLowerInvariant(), new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
                    }

                    if (!availableAuthProviderTypes[entry.Value.ProviderId.ToString()].ContainsKey(entry.Value.Id.ToString()))
                    {
                        // When several entries share a provider and type id, only the first name
                        // is kept and later ones are skipped. Keys are added lowercased, and the
                        // comparer makes "AB" and "ab" the same key.
                        availableAuthProviderTypes[entry.Value.ProviderId.ToString()].Add(entry.Value.Id.ToString().ToLowerInvariant(), entry.Value.Name);
                    }
                }

                return new ResponseContentResult<Dictionary<string, Dictionary<string, string>>>(availableAuthProviderTypes);
            }
            catch (SubjectDetailException exception)
            {
                // As in GetAuthenticationProviders, logging is not awaited before the failure
                // message is returned.
                Task.Run(() => { return ExceptionService.HandleException(exception, "AuthServerLogger"); });
                return new ResponseContentResult<string>(AuthenticationResource.ex_AuthTypeFetchFailed);
            }
        }

        /// <summary>
        /// Gets the logo used to brand the portal on the login screen. This can be called independent of authorization request.
        /// </summary>
        /// 
        /// <param name="corpName" required="false" paramUsage="client"></param>
        /// 
        /// <returns type="IHttpActionResult">An instance of IHttpActionResult interface, content type of string (absolute URL corresponding to the logo image used for branding.)</returns>
        /// 
        /// <remarks>Results of POST request.</remarks>
        [Route("CorpLogo", Name = "CorpLogo")]
        [AcceptVerbs("POST")]
        public string GetCorporateLogo([FromUri]string corpName)
        {
            // Every lookup failure falls back to the default logo, so an unknown corpName is never
            // reported as an error.
            if (string.IsNullOrEmpty(corpName))
            {
                return GetDefaultLogoUri();
            }

            string tenantId = _tenantService.GetTenantIdFromTenantCode(corpName);
            if (string.IsNullOrEmpty(tenantId))
            {
                return GetDefaultLogoUri();
            }

            ClientSettings tenantSettings = _settingsService.Get(tenantId);
            // Only the presence of the "Logo" key is checked, not its value.
            if (tenantSettings == null || tenantSettings.Count < 1 || !tenantSettings.ContainsKey("Logo"))
            {
                return GetDefaultLogoUri();
            }

            // The parts are joined with "/" and no trimming. For example, base "B", folder "F" and
            // logo "x.png" give "B/F/x.png". A trailing slash in either setting yields "//".
            return string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", AppSettingHelpers.GetValue<string>("ClientApplicationUri"), _logoImgFolderPath, tenantSettings["Logo"]);
        }

        private string GetDefaultLogoUri()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", AppSettingHelpers.GetValue<string>("ClientApplicationUri"), _logoImgFolderPath, _logoImgName);
        }

        /// <summary>
        /// Initializes the specified WSFed metadata file and converts it to an object model prior to registering a SAML identity provider.
        /// </summary>
        /// 
        /// <param name="federationMetadataUri" required="true" paramUsage="client">An absolute uri of the federation metadata file.</param>
        /// <param name="companyCode" required="true" paramUsage="client">An valid company code alloted to the customer.</param>
        /// <param name="clientId" required="true" paramUsage="client">An valid client from which the request originated.</param>
        /// 
        /// <returns type="IHttpActionResult">An instance of IHttpActionResult interface. A success result would have a Content type of boolean type, an Error result would contain the error in the format of ApiDataResult.</returns>
        /// 
        /// <remarks>Results of POST request.</remarks>
        public async Task<HttpResponseMessage> InitFederationMetadata(string federationMetadataUri, string companyCode, string clientId)
        {
            // The arguments are checked in order, so when several are missing only the first one
            // is reported.
            if (string.IsNullOrEmpty(federationMetadataUri))
            {
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, new ArgumentNullException(MetadataResource.ex_FederationMetadataUriNull));
            }

            if (string.IsNullOrEmpty(companyCode))
            {
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, new ArgumentNullException(MetadataResource.ex_CompanyCodeNull));
            }

            if (string.IsNullOrEmpty(clientId))
            {
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, new ArgumentNullException(MetadataResource.ex_ClientIdNull));
            }

            // This is resolved outside the try, so a resolution failure is not reported here and
            // escapes as an unhandled exception.
            var federationMetadataInitializerService = ServiceLocator.Resolve<IFederationMetadataService>();
            try
            {
                var result = federationMetadataInitializerService.Initialize(federationMetadataUri, companyCode, clientId);
                return Request.CreateResponse<bool>(result);
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, goes to the report before
                // the 500 response is built.
                ReportingService.Report(string.Format(CultureInfo.InvariantCulture, "The following exception occured while initializing the federation metadata: {0}", ex.ToString()));
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, ex);
            }
        }
    }
}
