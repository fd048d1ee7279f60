using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.ServiceContracts
{
	/// <summary>
	/// Abstraction for a storage mechanism for tokens
	/// </summary>
	public interface ITokenStore
	{
		/// <summary>
		/// Adds the specified token.
		/// </summary>
		/// <param name="tokenId">The token identifier.</param>
		/// <param name="token">The token.</param>
		Task StoreAsync(string tokenId, string token);

		/// <summary>
		/// Gets the token with the specified identifier.
		/// </summary>
		/// <param name="tokenId">The token identifier.</param>
		Task<string> GetAsync(string tokenId);

		/// <summary>
		/// Removes the specified tokenId.
		/// </summary>
		/// <param name="tokenId">The token identifier.</param>
		Task RemoveAsync(string tokenId);
	}
}
