namespace NorbeVex.View
{
    using System;
    using System.Configuration;
    using System.Web;
    using Newtonsoft.Json;
    using NorbeVex.Library;
    using NorbeVex.Library.Helpers;
    using NorbeVex.Model.ProductAnalytics;
    using NorbeVex.ServiceContracts.ProductAnalytics;

    /// <summary>
    /// What the HTTP modules and the Web API usage handler share: which requests they look at, the
    /// product licence, and the usage record of a Web API call.
    /// </summary>
    public static class HttpModuleHelper
    {
        private const string WebApiRequest = "WebApi";

        /// <summary>
        /// True for a request the modules handle: a page, not a static file of the configured
        /// extensions, a bundle, a Web API call or the federation result (the analytics helper's rule).
        /// </summary>
        public static bool ValidateUrl()
        {
            return HttpContext.Current != null
                && NorbeVex.Owin.Core.Analytics.Middlewares.Helpers.ValidateUrl(new Uri(HttpContext.Current.Request.Path, UriKind.Relative));
        }

        /// <summary>
        /// True when the product licence is valid, checked as the data access layer checks it: the
        /// configured activation key is handed in while no licence state is known, and an expired
        /// trial or an invalid licence fails.
        /// </summary>
        public static bool ValidateLicense()
        {
            if (!NorbeVex.License.CelloLicenseManager.IsTrial && !NorbeVex.License.CelloLicenseManager.IsValid && !NorbeVex.License.CelloLicenseManager.IsDeactivated)
            {
                NorbeVex.License.CelloLicenseManager.ActivationKey = ConfigHelper.ActivationKey;
            }

            return !(NorbeVex.License.CelloLicenseManager.IsTrial && !NorbeVex.License.CelloLicenseManager.IsTrialValid)
                && NorbeVex.License.CelloLicenseManager.IsValid;
        }

        /// <summary>
        /// True when the application records product analytics (the EnableProductAnalytics
        /// setting) and the request came through ASP.NET.
        /// </summary>
        public static bool TrackRequest(HttpContextBase context)
        {
            bool enabled;
            return context != null
                && bool.TryParse(ConfigurationManager.AppSettings[AppSettingKeyConstants.EnableProductAnalytics], out enabled)
                && enabled;
        }

        /// <summary>
        /// Records a Web API call: the controller, action and exception that CelloActionFilterAttribute
        /// left in the request items, the caller and the response. Actions marked DisableTrackUsage are
        /// not recorded.
        /// </summary>
        public static void AddTackdataToDatabase(long responseSize, HttpContextBase context, int statusCode, string reasonPhrase)
        {
            if (context == null || true.Equals(context.Items["CelloTrack_DisableTracking"]))
            {
                return;
            }

            try
            {
                var productAnalytics = new ProductAnalytics
                {
                    ActionName = context.Items["CelloTrack_ActionName"] as string ?? string.Empty,
                    ControllerName = context.Items["CelloTrack_ControllerName"] as string ?? string.Empty,
                    ExceptionDetails = JsonConvert.SerializeObject(context.Items["CelloTrack_Exception"] as Exception ?? new object()),
                    UserId = UserIdentity.UserId,
                    CreatedBy = UserIdentity.UserId,
                    UserName = UserIdentity.Name,
                    TenantId = UserIdentity.TenantID,
                    TenantName = string.Empty,
                    CreatedOn = DateTime.Now,
                    CurrentUrl = context.Request.RawUrl,
                    IPAddress = context.Request.UserHostAddress,
                    MachineName = Environment.MachineName,
                    RequestMethod = context.Request.HttpMethod,
                    RequestMode = WebApiRequest,
                    ResponseDescription = reasonPhrase,
                    ResponseLength = responseSize,
                    ResponseStatusCode = statusCode,
                    Status = true,
                    TimeStamp = context.Timestamp
                };

                ServiceLocator.Resolve<IProductAnalyticsService>().AddProductAnalytics(productAnalytics);
            }
            catch (Exception ex)
            {
                ExceptionService.HandleException(ex, "GlobalExceptionLogger");
            }
        }
    }
}
