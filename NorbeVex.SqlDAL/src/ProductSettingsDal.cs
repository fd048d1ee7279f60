/*
 * Loads every Key/Value row of the ProductSettings table into a dictionary, opening the database
 * from the fixed value that GetConnectionString hands to CelloDbFactory.CreateDataBase.
 */
using System.Collections.Generic;
using NorbeVex.Library.DataAccessLayer;
using System.Data;
using System.Data.Common;

namespace NorbeVex.SqlDAL
{
    /// <summary>
    /// Productivity tracker data acces layer class.
    /// </summary>
    public class ProductSettingsDal
    {
        /// <summary>
        /// Get ProductivityTracker Settings
        /// </summary>
        /// <returns>Settings</returns>
        public Dictionary<string, string> GetSettings()
        {
            string GetProductSettingsByIdQuery = "SELECT [Key],[Value] FROM [ProductSettings]";
            Database sqlDatabase = CelloDbFactory.CreateDataBase(GetConnectionString());

            DbCommand cmd = sqlDatabase.DbProviderFactory.CreateCommand();
            cmd.CommandText = GetProductSettingsByIdQuery;

            // The using block disposes the reader even when the dictionary is returned from inside
            // it.
            using (IDataReader apReader = sqlDatabase.ExecuteReader(cmd))
            {
                Dictionary<string, string> productTrackerSetting = new Dictionary<string, string>();

                while (apReader.Read())
                {
                    // Dictionary.Add throws on a repeated key, so duplicate Key rows abort the
                    // load, and a null column makes GetString throw.
                    productTrackerSetting.Add(apReader.GetString(0), apReader.GetString(1));
                }
                return productTrackerSetting;
            }
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <returns>Returns connection string</returns>
        private static string GetConnectionString()
        {
            // The same constant is returned on every call.
            return "NorbeVexConnectionString";
        }
    }
}
