using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Ancilliary.ResourceManagement;
using NorbeVex.AuthServer.Core.SettingsManagement.Contracts;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.TenantManagement;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;

namespace NorbeVex.AuthServer.Core.Extensions
{
    [DebuggerStepThrough()]
    public partial class CelloApiController : ApiController
    {
        /// <summary>
        /// The services are static and shared by every controller instance; they are resolved the
        /// first time a controller is built.
        /// </summary>
        protected static ITenantService _tenantService;
        protected static IClientSettingsService _settingsService;
        /// <summary>
        /// _cc holds the company code and _l holds the language once it is applied.
        /// </summary>
        private string _cc, _l = null;
        public CelloApiController()
        {
            if (_settingsService == null)
            {
                _settingsService = ServiceLocator.Resolve<IClientSettingsService>();
            }
            if (_tenantService == null)
            {
                _tenantService = ServiceLocator.Resolve<ITenantService>();
            }
        }

        public string CompanyCode
        {
            get
            {
                return _cc;
            }
            set
            {
                // A null or empty code is ignored and the current code is kept.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                _cc = value;
                // The tenant lookup and culture change happen only once per controller, so a
                // language set earlier is not replaced.
                if (string.IsNullOrEmpty(_l))
                {
                    // get language only when culture was not already set so that it won't override the culture value in extended controller.
                    string TenantId = _tenantService.GetTenantIdFromTenantCode(value);

                    // An unknown company code throws, so callers must check the code before they
                    // assign it.
                    if (string.IsNullOrEmpty(TenantId))
                    {
                        throw new ArgumentException(Resources.Exception_InvalidTenantId);
                    }

                    var Settings = _settingsService.Get(TenantId);
                    // Set Culture
                    if (Settings != null && Settings.Count > 0 && Settings.ContainsKey("Language"))
                    {
                        _l = Settings["Language"];
                        // Both the formatting culture and the resource culture are set on the
                        // current thread, so later work on this thread uses the tenant's language.
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(_l);
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(_l);
                    }
                }
            }
        }
        /// <summary>
        /// Redirects to client by appending the message. 
        /// In turn client app is free to use this message to display to the end users.
        /// It returns null if the settings value is not set to true and defaults are not overridden. Calling action method should return back if null is returned.
        /// Callers are recommended to log certain cases, so that it can be checked for possible further analysis.
        /// </summary>
        public virtual IHttpActionResult RedirectToClientOnError(string message, bool overrideDefaults = false)
        {
            // When the setting is off and defaults are not overridden, null is returned and the
            // action must produce its own response.
            if (!overrideDefaults && !AppSettingHelpers.GetValue<bool>("RedirecttoClientOnError"))
            {
                return null;
            }
            // redirect to client.
            var clientUrl = AppSettingHelpers.GetValue<string>("ClientApplicationUri") + AppSettingHelpers.GetValue<string>("ClientErrorUriSegments");

            if (string.IsNullOrEmpty(clientUrl))
            {
                return null;
            }

            // A query string is started, or added to when one is already present, before message
            // is appended; for example "/err" becomes "/err?message=..." and "/err?x=1" becomes
            // "/err?x=1&message=...".
            if (!clientUrl.Contains("?"))
            {
                clientUrl += "?";
            }
            else
            {
                clientUrl += "&";
            }
            return Redirect(clientUrl + "message=" + HttpUtility.UrlEncode(message));
        }

        protected override InternalServerErrorResult InternalServerError()
        {
            // Only the request URI and method are logged, because this overload has no exception.
            Task.Run(() => ExceptionService.HandleException(new Exception(string.Format(CultureInfo.InvariantCulture, "{0},{1}", Request.RequestUri.ToString(), Request.Method)), "AuthServerLogger"));
            return base.InternalServerError();
        }

        protected override ExceptionResult InternalServerError(Exception exception)
        {
            Task.Run(() => LogService.Write("AuthServer", exception));
            return base.InternalServerError(exception);
        }
    }
}
