/*
 * Renders a login-flow HTML page by putting a JSON copy of the model into a static template. The
 * constructor serializes the model once. ExecuteAsync picks a template from the model's status
 * when the model is an AuthenticationInfo, and re-serializes the model after dropping a message
 * that only repeats the status name. It then fills in a self-registration URI, applies the locale
 * through the base class and returns 200 as text/html.
 */
namespace NorbeVex.AuthServer.Core.Results.Login
{
    #region [using]

    using NorbeVex.AuthServer.Core.Ancilliary;
    using NorbeVex.AuthServer.Core.Contracts;
    using NorbeVex.AuthServer.Core.Factories;
    using NorbeVex.AuthServer.Core.Models;
    using NorbeVex.AuthServer.Core.Models.Authentication;
    using NorbeVex.AuthServer.Core.Models.Status;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    #endregion [using]

    /// <summary>
    /// Login View
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class LoginViewResult<T> : BaseViewResult
    {
        /// <summary>
        /// Reg uri placeholder.
        /// </summary>
        private static string _regUriPlaceholder = "{{reguri}}";

        /// <summary>
        /// The _json content
        /// </summary>
        private string _jsonContent;

        /// <summary>
        /// The model
        /// </summary>
        private T _model;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewResult{T}" /> class.
        /// </summary>
        /// <param name="model">
        /// The model.
        /// </param>
        public LoginViewResult(
            T model)
        {
            this._model = model;
            // This JSON is used as is only by the default login page; each status branch below
            // overwrites it after changing the model.
            this._jsonContent = JsonSerializerFactory.SerializeToString(this._model);
        }

        /// <summary>
        /// Asynchronously executes this result.
        /// </summary>
        /// <param name="cancellationToken">
        /// The cancellation token associated with the current request.
        /// </param>
        /// <returns>
        /// A task that, when executed, will result in one <see cref="HttpResponseMessage" />. The
        /// task is responsible for completing asynchronously.
        /// </returns>
        public override async Task<HttpResponseMessage> ExecuteAsync(
            CancellationToken cancellationToken)
        {
            string content = null;

            var regUri = string.Format(
                CultureInfo.InvariantCulture,
                @"{0}/{1}",
                AppSettingHelpers.GetValue<string>(@"ClientApplicationUri").TrimEnd('/'),
                AppSettingHelpers.GetValue<string>(@"TenantSelfRegistrationUriSegment").TrimEnd('/'));

            // The "as" cast yields null for any T that is not AuthenticationInfo, so such models
            // always get the login template.
            var authInfo = this._model as AuthenticationInfo;

            if (authInfo != null && authInfo.Status == UserStatus.FirstTimeUser)
            {
                // Format "F" gives the enum member's name, such as "FirstTimeUser"; a message
                // equal to that name is cleared. The model is a reference type here, so the
                // caller's object is changed too.
                if (authInfo.Message == authInfo.Status.ToString("F"))
                    authInfo.Message = null;

                // The model is serialized again because the JSON from the constructor still holds
                // the message cleared above.
                this._jsonContent = JsonSerializerFactory.SerializeToString(this._model);
                content = StaticResourceHelpers.FirstTimeResource.Replace(
                    StaticResourceHelpers.FirsttimeUserPlaceholder,
                    this._jsonContent);
            }
            else if (authInfo != null && authInfo.Status == UserStatus.PasswordChangeForced)
            {
                if (authInfo.Message == authInfo.Status.ToString("F"))
                    authInfo.Message = null;

                this._jsonContent = JsonSerializerFactory.SerializeToString(this._model);
                content = StaticResourceHelpers.PasswordChangeResource.Replace(
                    StaticResourceHelpers.PasswordChangePlaceholder,
                    this._jsonContent);
            }
            else if (authInfo != null && authInfo.Status == UserStatus.ForgotPassword)
            {
                if (authInfo.Message == authInfo.Status.ToString("F"))
                    authInfo.Message = null;

                this._jsonContent = JsonSerializerFactory.SerializeToString(this._model);
                content = StaticResourceHelpers.ChangePasswordResource.Replace(
                    StaticResourceHelpers.ChangePasswordPlaceholder,
                    this._jsonContent);
            }
            else
            {
                content = StaticResourceHelpers.LoginResource.Replace(StaticResourceHelpers.LoginPlaceholder, this._jsonContent);
          
                // This removes every occurrence of the literal text "ForgotPasswordUrl" from the
                // whole page, including any inside the injected JSON.
                content = content.Replace("ForgotPasswordUrl", "");
            }

            // Only templates that contain the placeholder receive the registration URI; the others
            // are left unchanged.
            if (content.Contains(_regUriPlaceholder))
                content = content.Replace(_regUriPlaceholder, regUri);

            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(SetLocaleInResponse(content), Encoding.UTF8, "text/html")
            };
        }
    }
}
