/*
 * Fetches all languages by resolving ILanguageService through ServiceLocator on each call and
 * returning the service's list unchanged, without caching it in the proxy.
 */
using System.Collections.Generic;
using NorbeVex.Library;
using NorbeVex.Model.MasterData;
using NorbeVex.ServiceContracts.MasterData;

namespace NorbeVex.ServiceProxies.MasterData
{
    public static class LanguageProxy
    {
        public static List<Language> GetAllLanguages()
        {
            var languageService = (ILanguageService)ServiceLocator.GetServiceImplementation(typeof(ILanguageService));

            return languageService.GetAllLanguages();
        }
    }
}
