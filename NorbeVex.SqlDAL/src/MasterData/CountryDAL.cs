/*
 * Loads the active countries from the Country table, sorted by name. It runs one text command
 * through a database object from CelloDbFactory and maps each row to a Country object by column
 * name.
 */
namespace NorbeVex.SqlDAL.MasterData
{
    using System.Collections.Generic;
    using System.Data;
    using NorbeVex.DAL.MasterData;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Library.Helpers;
    using NorbeVex.Model.MasterData;

	/// <summary>
	/// Summary description for CountryDAL
	/// </summary>
	public class CountryDAL:ICountryDAL
	{
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// To Get all Country
        /// </summary>
        /// <returns></returns>
        public List<Country> GetAllCountry()
        {
            List<Country> lstCountries = new List<Country>();

            // Unlike AddressDAL, this class uses no query objects, DBAccess or privilege
            // elevation; it sends a raw command through the factory-made database.
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            var cmd = database.DbProviderFactory.CreateCommand();
            // Only rows with Country_Status = 1 are returned, and they come back ordered by
            // Country_Name; SELECT * is mapped by column name, so column order does not matter.
            cmd.CommandText = "SELECT * FROM Country WHERE Country_Status = 1 ORDER BY Country_Name";
            cmd.CommandType = CommandType.Text;

            // The using block disposes the reader, even though the list is returned from inside
            // it.
            using (IDataReader reader = database.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    Country country = new Country()
                    {
                        CountryId = reader["Country_ID"].ToString(),
                        Name = reader["Country_Name"].ToString(),
                        CreatedOn = DbHelper.ToDateTime(reader, "Country_CreatedOn"),
                        CreatedBy = reader["Country_CreatedBy"].ToString(),
                        UpdatedOn = DbHelper.ToDateTime(reader, "Country_UpdatedOn"),
                        UpdatedBy = reader["Country_UpdatedBy"].ToString(),
                        Status = DbHelper.ToBool(reader, "Country_Status")
                    };

                    lstCountries.Add(country);
                }
                return lstCountries;
            }


        }		
	}
}
