/*
 * Generic lookup by string identifier, where one method reports whether the item exists and the
 * other returns the T.
 */
using NorbeVex.AuthServer.Core.Models.Clients;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.ServiceContracts.Validators
{
    public interface IEntityValidator<T>
    {
        Task<bool> Exists(string identifier);
        Task<T> TryGetValue(string identifier);
    }
}
