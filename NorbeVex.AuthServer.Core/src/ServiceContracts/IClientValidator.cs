/*
 * Declares client authentication. ValidateHttpRequest produces ClientCredentials from an
 * authorization header and a form body, ValidateClientCredentialsAsync checks those credentials,
 * and ValidateClientAsync takes raw parameters and the header in one call.
 */
using System.Threading.Tasks;
using System.Collections.Specialized;
using System.Net.Http.Headers;
using NorbeVex.AuthServer.Core.Models.Clients;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
    /// <summary>
    /// Client Validator
    /// </summary>
    public interface IClientValidator
    {
        Task<ClientDetail> ValidateClientAsync(NameValueCollection parameters, AuthenticationHeaderValue header);
        Task<ClientDetail> ValidateClientCredentialsAsync(ClientCredentials credential);
        /// <summary>
        /// Unlike the other two methods, this one is synchronous.
        /// </summary>
        ClientCredentials ValidateHttpRequest(AuthenticationHeaderValue header, NameValueCollection body);
    }
}
