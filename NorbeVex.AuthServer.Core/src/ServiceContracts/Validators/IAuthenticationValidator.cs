/*
 * Checks an identifier and secret pair asynchronously, with a flag for ISV admin validation.
 */
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.Models.Authentication;

namespace NorbeVex.AuthServer.Core.ServiceContracts.Validators
{
    public interface IAuthenticationValidator
    {
        Task<bool> Validate(string identifier, string secret, bool isISVAdmin);
    }
}
