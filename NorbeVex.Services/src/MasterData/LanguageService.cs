/*
 * Returns the language list from the cache when present and non-empty, and otherwise reads it from
 * the language DAL and caches it before returning it. Database failures from the DAL call are
 * rewrapped as MasterDataException.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Transactions;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.MasterData;
using NorbeVex.ServiceContracts.MasterData;
using NorbeVex.DAL.MasterData;

namespace NorbeVex.Services.MasterData
{
    /// <summary>
    /// Service Class for LanguageService . Interacts with the DAL class
    /// </summary>
    public class LanguageService : ILanguageService
    {
        /// <summary>
        /// Gets the all languages.
        /// </summary>
        /// <returns>List of Languages</returns>
        public List<Language> GetAllLanguages()
        {
            try
            {
                List<Language> languages = LanguageCacheService.GetLanguagesFromCache() as List<Language>;

                if (languages != null
                    && languages.Count > 0)
                {
                    return languages;
                }

                // On a miss the DAL list is returned directly while the cache keeps its own
                // copies; an empty DAL result is returned but not cached, so the next call queries
                // the DAL again.
                languages = ((ILanguageDAL)DALImplementationFactory.GetDALImplementation(typeof(ILanguageDAL))).GetAllLanguages();

                LanguageCacheService.AddLanguagesToCache(languages);

                return languages;
            }
            catch (DbException exception)
            {
                throw new MasterDataException("Exception while getting language details", exception);                
            }
        }
    }
}
