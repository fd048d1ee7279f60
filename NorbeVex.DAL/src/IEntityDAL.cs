/*
 * Blocking create, fetch, search, update, delete and soft-delete operations for entities of type
 * T, each taking a request object.
 */
using System.Collections.Generic;

namespace NorbeVex.DAL
{
    public interface IEntityDAL<T>
    {
        string Create(DataCreateRequest dataCreateRequest);

        T Fetch(DataFetchRequest dataFetchRequest);

        /// <summary>
        /// Matches are returned keyed by string.
        /// </summary>
        Dictionary<string, T> Search(DataSearchRequest dataSearchRequest);

        void Update(DataUpdateRequest dataUpdateRequest);

        void Delete(DataDeleteRequest dataDeleteRequest);

        void SoftDelete(DataDeleteRequest dataDeleteRequest);
    }
}
