/*
 * Declares persistence of TokenDetail records. Add returns a string; update and delete by ID
 * return an int. It also covers fetch by ID and a search returning records keyed by string.
 */
using NorbeVex.AuthServer.Core.Models.SearchConditions;
using NorbeVex.AuthServer.Core.Models.Tokens;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.DAL
{
    public interface ITokenManagementDAL
    {
        Task<string> AddAsync(TokenDetail tokenDetails);
        Task<int>UpdateAsync (TokenDetail tokenDetails);
        Task<int>DeleteAsync (string Id);
        Task<TokenDetail > GetAsync(String Id);
        Task<Dictionary<string, TokenDetail>> GetTokensAsync(TokenDetailSearchCondition searchCondition);
    }
}
