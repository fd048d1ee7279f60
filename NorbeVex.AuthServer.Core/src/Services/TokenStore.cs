/*
 * Keeps tokens in memory, keyed by token id, in one static dictionary shared by every TokenStore
 * instance for the life of the process. The methods return tasks but finish synchronously.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using NorbeVex.AuthServer.Core.ServiceContracts;

namespace NorbeVex.AuthServer.Core.Services
{
    public class TokenStore : ITokenStore
    {
        private static ConcurrentDictionary<string, string> _store = new ConcurrentDictionary<string, string>();

        private string NewToken(string input1, string input2)
        {
            return input1 + input2;
        }

        public async Task StoreAsync(string tokenId, string token)
        {
            // An id that is already present is left untouched, so storing the same id twice keeps
            // the first token.
            if (!_store.ContainsKey(tokenId))
            {
                _store.AddOrUpdate(tokenId, token, (input1, input2) => input1 + input2);
            }
        }

        public async Task<string> GetAsync(string tokenId)
        {
            // An unknown id yields null rather than an exception.
            if (!_store.ContainsKey(tokenId))
            {
                return null;
            }

            string token;
            return _store.TryGetValue(tokenId, out token) ? token : null;
        }

        public async Task RemoveAsync(string tokenId)
        {
            // Removing an unknown id does nothing.
            if (!_store.ContainsKey(tokenId))
            {
                return;
            }

            string token;
            _store.TryRemove(tokenId, out token);
        }
    }
}
