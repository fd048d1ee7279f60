/*
 * Task-based create, fetch, search, update, delete and soft-delete operations for entities of type
 * T, each driven by a request object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorbeVex.DAL
{
    public interface IEntityAsyncDAL<T>
    {
        Task<string> CreateAsync(DataCreateRequest dataCreateRequest);
        Task<T> FetchAsync(DataFetchRequest dataFetchRequest);
        Task<Dictionary<string, T>> SearchAsync(DataSearchRequest dataSearchRequest);
        Task UpdateAsync(DataUpdateRequest dataUpdateRequest);
        Task DeleteAsync(DataDeleteRequest dataDeleteRequest);
        /// <summary>
        /// Shares its request type with DeleteAsync.
        /// </summary>
        Task SoftDeleteAsync(DataDeleteRequest dataDeleteRequest);
    }
}
