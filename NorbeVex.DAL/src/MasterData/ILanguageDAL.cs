using System.Collections.Generic;

using NorbeVex.Model.MasterData;



namespace NorbeVex.DAL.MasterData
{
    /// <summary>
    /// ILanguageDAL
    /// </summary>
    public interface ILanguageDAL
    {
        /// <summary>
        /// Gets all languages.
        /// </summary>
        /// <returns></returns>
        List<Language> GetAllLanguages();
    }
}
