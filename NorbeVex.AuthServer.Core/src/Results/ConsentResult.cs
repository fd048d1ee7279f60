using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.AuthServer.Core.Models.Consents;
using NorbeVex.Library;
using Newtonsoft.Json;
namespace NorbeVex.AuthServer.Core.Results
{
    /// <summary>
    /// Class ConsentResult.
    /// </summary>
    public class ConsentResult : BaseViewResult
    {
        /// <summary>
        /// The _json content
        /// </summary>
        private string _jsonContent;

        /// <summary>
        /// The _serializer
        /// </summary>
        private static ISerializer _serializer;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConsentResult" /> class.
        /// </summary>
        /// <param name="consent">
        /// The consent.
        /// </param>
        public ConsentResult(
            ConsentViewModel consent)
        {
            // The serializer is static, so the first instance resolves it by the name
            // "JsonStringSerializer" and every later instance reuses it.
            if (_serializer == null)
            {
                _serializer = ServiceLocator.Resolve<ISerializer>("JsonStringSerializer");
            }
            // The JSON is built once, here, when the result is constructed. A null consent becomes
            // an empty ConsentViewModel, so the page always gets a JSON object.
            _jsonContent = _serializer.SerializeToString(consent ?? new ConsentViewModel());
        }

        /// <summary>
        /// Asynchronously executes this result.
        /// </summary>
        /// <param name="cancellationToken">
        /// The cancellation token associated with the current request.
        /// </param>
        /// <returns>
        /// A task that, when executed, will result in one <see cref="HttpResponseMessage"/>. The
        /// task is responsible for completing asynchronously.
        /// </returns>
        public override async Task<HttpResponseMessage> ExecuteAsync(
            CancellationToken cancellationToken)
        {
            // string.Replace fills every occurrence of the consent placeholder in the template
            // with the JSON. Locale is applied to the finished page.
            var content = StaticResourceHelpers.ConsentResource.Replace(
                StaticResourceHelpers.ConsentPlaceholder,
                _jsonContent);

            return new HttpResponseMessage(System.Net.HttpStatusCode.OK)
            {
                Content =
                    new StringContent(
                        SetLocaleInResponse(content),
                        Encoding.UTF8,
                        "text/html")
            };
        }
    }
}
