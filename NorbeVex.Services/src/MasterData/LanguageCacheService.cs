/*
 * Caches the language list under the key "Languages", storing copies and handing out copies so
 * edits to returned languages never alter the cached set. A null or empty list is not stored, and
 * a missing entry yields null from the getter.
 */
using System.Collections;
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.MasterData;

namespace NorbeVex.Services.MasterData
{
    class LanguageCacheService
    {
        internal static void AddLanguagesToCache(List<Language> languages)
        {
            // Skipping empty input means a later read still reports a miss and the caller goes
            // back to the DAL.
            if (languages == null
                || languages.Count == 0)
            {
                return;
            }

            List<Language> cloneLanguages = new List<Language>();

            foreach (Language language in languages)
            {
                cloneLanguages.Add(CloneLanguage(language));
            }

            CelloCacheManager.AddToCache("Languages", cloneLanguages);
        }

        internal static IList<Language> GetLanguagesFromCache()
        {
            List<Language> languages = CelloCacheManager.GetData("Languages") as List<Language>;

            if (languages != null)
            {
                List<Language> cloneLanguages = new List<Language>();

                foreach (Language language in languages)
                {
                    // Each read builds a new list of new copies, so two callers never share the
                    // same Language objects.
                    cloneLanguages.Add(CloneLanguage(language));
                }

                return cloneLanguages;
            }

            return languages;
        }

        private static Language CloneLanguage(Language sourceLanguage)
        {
            // Null entries stay null in the copy, which keeps positions aligned with the cached
            // list.
            if (sourceLanguage == null)
            {
                return null;
            }

            return new Language
            {
                Id = sourceLanguage.Id,
                Name = sourceLanguage.Name,
                Code = sourceLanguage.Code,
                CreatedBy = sourceLanguage.CreatedBy,
                CreatedOn = sourceLanguage.CreatedOn,
                UpdatedBy = sourceLanguage.UpdatedBy,
                UpdatedOn = sourceLanguage.UpdatedOn,
                Status = sourceLanguage.Status
            };
        }
    }
}
