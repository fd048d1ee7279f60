/*
 * Loads the active languages from the Language table into a list. It runs one text command through
 * a database object from CelloDbFactory, maps each row by column name, and closes the reader in a
 * finally block even when reading fails.
 */
namespace NorbeVex.SqlDAL.MasterData
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using NorbeVex.DAL.MasterData;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Model.MasterData;

	/// <summary>
	/// Summary description for LanguageDAL
	/// </summary>
	public class LanguageDAL : ILanguageDAL
	{
		private static string GetConnectionStringName()
		{
            return "NorbeVexConnectionString";
		}

        /// <summary>
        /// To get all the languages.
        /// </summary>
        /// <returns></returns>
        public List<Language> GetAllLanguages()
        {
            // The reader is declared outside the try so the finally can close it; it stays null if
            // creating the database or running the command throws first.
            IDataReader reader = null;

            List<Language> languageList = new List<Language>();

            try
            {
                // The query filters on Language_Status = 1 and has no ORDER BY, so the order of
                // the list is not fixed by the SQL.
                string sQuery = "select * from Language where Language_Status = 1";

                Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

                DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = sQuery;
                dbCommand.CommandType = System.Data.CommandType.Text;

                reader = database.ExecuteReader(dbCommand);


                while (reader.Read())
                {
                    Language language = new Language()
                    {
                        Id = reader["Language_Id"].ToString(),
                        Name = reader["Language_Name"].ToString(),
                        Code = reader["Language_Code"].ToString(),
                        CreatedBy = reader["Language_CreatedBy"].ToString(),
                        CreatedOn = Convert.ToDateTime(reader["Language_CreatedOn"]),
                        UpdatedBy = reader["Language_UpdatedBy"].ToString(),
                        Status = Convert.ToBoolean(reader["Language_Status"], CultureInfo.InvariantCulture)
                    };

                    // A NULL Language_UpdatedOn gives an empty string here, so UpdatedOn keeps its
                    // default value instead of being converted.
                    if (!string.IsNullOrEmpty(reader["Language_UpdatedOn"].ToString()))
                    {
                        language.UpdatedOn = Convert.ToDateTime(reader["Language_UpdatedOn"]);
                    }

                    languageList.Add(language);
                }
            }
            finally
            {
                // The null check covers a failure before ExecuteReader returned, when there is no
                // reader to close.
                if (reader != null)
                    reader.Close();
            }
            return languageList;
        }
	}
}
