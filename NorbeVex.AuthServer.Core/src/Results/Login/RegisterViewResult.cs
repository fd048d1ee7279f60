/*
 * Renders the registration page: the model is serialized to JSON and put in place of the
 * registration placeholder, and the page goes out as a 200 UTF-8 HTML response after
 * SetLocaleInResponse has run on it.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Factories;

namespace NorbeVex.AuthServer.Core.Results.Login
{
    /// <summary>
    /// The registration page with the model as its JSON.
    /// </summary>
    public class RegisterViewResult<T> : BaseViewResult
    {
        private readonly T _model;

        public RegisterViewResult(T model)
        {
            _model = model;
        }

        public override Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            // Every occurrence of the placeholder gets the model's JSON; a resource without one
            // goes out with no model in it.
            var content = StaticResourceHelpers.RegistrationResource.Replace(StaticResourceHelpers.RegistrationPlaceholder, JsonSerializerFactory.SerializeToString(_model));
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(SetLocaleInResponse(content), Encoding.UTF8, "text/html")
            });
        }
    }
}
