/*
 * Validates a token request from its grant type, code, redirect URI and client, and exposes the
 * validated request as a settable property.
 */
using NorbeVex.AuthServer.Core.Models.Clients;
using NorbeVex.AuthServer.Core.Models.Tokens;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
	public interface ITokenRequestValidator
	{
		ValidatedTokenRequest _validatedRequest { get; set; }
        Task<ValidationResult> ValidateTokenRequestAsync(string grantType, string code, string redirectUri, ClientDetail client);
	}
}
