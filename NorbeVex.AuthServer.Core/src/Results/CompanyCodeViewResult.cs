using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.Factories;
using NorbeVex.AuthServer.Core.Models.Authentication;

namespace NorbeVex.AuthServer.Core.Results
{
    /// <summary>
    /// The page that asks the user for the company code when an authorization request names
    /// none: the company code page with the company, message, target and client as its JSON.
    /// </summary>
    public class CompanyCodeViewResult : BaseViewResult
    {
        private readonly CompanyCodeResultModel _model;

        public CompanyCodeViewResult(string companyCode, string message, string postbackUrl, string clientId)
        {
            _model = new CompanyCodeResultModel { CompanyCode = companyCode, Message = message, PostbackUrl = postbackUrl, ClientId = clientId };
        }

        public override Task<HttpResponseMessage> ExecuteAsync(CancellationToken cancellationToken)
        {
            var content = StaticResourceHelpers.CompanyCodeResultResource.Replace(StaticResourceHelpers.CompanyCodeResultPlaceholder, JsonSerializerFactory.SerializeToString(_model));
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(SetLocaleInResponse(content), Encoding.UTF8, "text/html")
            });
        }
    }
}
