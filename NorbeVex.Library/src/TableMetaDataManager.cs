/*
 * Works out, for each database table, whether it has a TenantId column, and keeps the answers in
 * one cached dictionary keyed by upper-cased table name. When the cache is empty, the first lookup
 * scans INFORMATION_SCHEMA.COLUMNS through InitilizeTableMetaData. Tables missing from that result
 * are then queried one at a time or in a single batch. New answers go into a copy of the cached
 * dictionary, and the copy then replaces the cache entry, so the instance other callers already
 * hold is not altered. TableMetaData carries the result for one table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Web;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.Library
{

    /// <summary>
    /// MetaData manager for tables
    /// </summary>
    public static class TableMetaDataManager
    {

        /// <summary>
        /// Defining Tenant id column name 
        /// </summary>
        private const string TenantIdColumnName = "TenantId";

        /// <summary>
        /// Cache key of the table meta data
        /// </summary>
        private const string TableMetadataCacheKey = "TableMetaData";
        
        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        /// <returns></returns>
        private static string getConnectionStringName()
        {
            // Names the connection used by every query in this class; all three lookups open their
            // database through it.
            return "ApplicationConnectionString";
        }

        /// <summary>
        /// Gets the table meta data.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <returns></returns>
        public static TableMetaData GetTableMetaData(string tableName)
        {
            // Keys are upper-invariant, so lookups ignore case: "orders" and "Orders" both resolve
            // to the entry "ORDERS".
            tableName = tableName.ToUpperInvariant();
            Dictionary<string, TableMetaData> dicTableMetadata = new Dictionary<string, TableMetaData>();
            // The cached dictionary is reused when present; otherwise the full schema scan runs
            // once, and its result is cached before the lookup.
            if (CacheManager.ContainsKey(TableMetadataCacheKey))
            {
                dicTableMetadata = (Dictionary<string, TableMetaData>)CacheManager.GetData(TableMetadataCacheKey);
            }
            else
            {
                dicTableMetadata = InitilizeTableMetaData();
                CacheManager.AddToCacheWithAutoRefresh(TableMetadataCacheKey, dicTableMetadata);
            }
            if (dicTableMetadata.ContainsKey(tableName))
            {
                return dicTableMetadata[tableName];
            }

            TableMetaData newMetadata = new TableMetaData();
            StringBuilder strSQl = new StringBuilder();
            // COUNT returns 0 both when the table lacks a TenantId column and when no table has
            // that name, so an unknown name is cached as not tenant-specific.
            strSQl.Append("select COUNT(COLUMN_NAME) from INFORMATION_SCHEMA.COLUMNS where " +
                "TABLE_NAME =@tableName and COLUMN_NAME ='TenantId'");
            Database db = CelloDbFactory.CreateDataBase(getConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSQl.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@tableName";
            // The name is passed as a parameter rather than joined into the SQL text, and it is
            // already upper-cased at this point.
            param.Value = tableName;

            dbCommand.Parameters.Add(param);

            // The cast expects the provider to return COUNT as a 32-bit integer.
            int ctnCols = (int)db.ExecuteScalar(dbCommand);
            newMetadata.Name = tableName.ToUpper();
            // Any count above zero, for example 1, marks the table as tenant-specific.
            if (ctnCols > 0)
            {
                newMetadata.IsTenatSpecific = true;
            }
            else
            {
                newMetadata.IsTenatSpecific = false;
            }


            // The entry is added to a copy, so the dictionary instance held in the cache never
            // changes. Removing and re-adding the key refreshes the cache entry with the grown copy.
            dicTableMetadata = new Dictionary<string, TableMetaData>(dicTableMetadata);
            dicTableMetadata[tableName] = newMetadata;
            CacheManager.RemoveFromCache(TableMetadataCacheKey);
            CacheManager.AddToCacheWithAutoRefresh(TableMetadataCacheKey, dicTableMetadata);

            return newMetadata;
        }

        /// <summary>
        /// Gets list of table's meta data.
        /// </summary>
        /// <param name="tableNameList">Name of the table.</param>
        /// <returns>Table name as key and metadata as value</returns>
        public static Dictionary<string, TableMetaData> GetTableMetaData(string[] tableNameList)
        {
            // dicRetivalTable collects the answers for the requested names only, keyed in upper
            // case; tempSearchTableList holds the names the cache could not answer.
            Dictionary<string, TableMetaData> dicRetivalTable = new Dictionary<string, TableMetaData>();
            Dictionary<string, TableMetaData> dicTableMetadata = new Dictionary<string, TableMetaData>();
            List<string> tempSearchTableList = new List<string>();

            if (CacheManager.ContainsKey(TableMetadataCacheKey))
            {
                dicTableMetadata = (Dictionary<string, TableMetaData>)CacheManager.GetData(TableMetadataCacheKey);
            }
            else
            {
                dicTableMetadata = InitilizeTableMetaData();
                CacheManager.AddToCacheWithAutoRefresh(TableMetadataCacheKey, dicTableMetadata);
            }
            // Extracting metadata table info from cache
            foreach (string tableName in tableNameList.ToList())
            {
                string upperTableName = tableName.ToUpperInvariant();
                //If exist then returing cached result
                if (dicTableMetadata.ContainsKey(upperTableName))
                {
                    // A name given twice makes Add throw, because its upper-cased key is already
                    // present.
                    dicRetivalTable.Add(upperTableName, dicTableMetadata[upperTableName]);
                }
                else
                {
                    //If not available then add tables to search list
                    tempSearchTableList.Add(upperTableName);
                }
            }
            // Names here are upper-cased to match the cached keys, which are upper-invariant.
            if (tempSearchTableList.Count > 0)
            {
                // The copy is taken before any additions, so the dictionary held in the cache is
                // not changed while the reader fills in the new entries.
                dicTableMetadata = new Dictionary<string, TableMetaData>(dicTableMetadata);
                List<string> parameterNames = new List<string>();
                for (int index = 0; index < tempSearchTableList.Count; index++)
                {
                    parameterNames.Add("@tableName" + index);
                }
                // Each missing name gets its own parameter. With two names the IN list becomes
                // "@tableName0, @tableName1", and the values are bound in the same order below.
                string strTableNames = string.Join(", ", parameterNames);
                string strSQL = "SELECT TABLE_NAME, COLUMN_NAME FROM  INFORMATION_SCHEMA.COLUMNS WHERE  " +
                    "COLUMN_NAME = 'TenantId' " +
                    "AND  TABLE_NAME in (" + strTableNames + ")";
                Database db = CelloDbFactory.CreateDataBase(getConnectionStringName());
                DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = strSQL;
                dbCommand.CommandType = CommandType.Text;
                for (int index = 0; index < tempSearchTableList.Count; index++)
                {
                    DbParameter param = db.DbProviderFactory.CreateParameter();
                    param.ParameterName = parameterNames[index];
                    param.Value = tempSearchTableList[index];
                    dbCommand.Parameters.Add(param);
                }
                // Rows come back only for requested tables that have a TenantId column.
                IDataReader reader = db.ExecuteReader(dbCommand);
                while (reader.Read())
                {
                    string tableName = reader["TABLE_NAME"].ToString().ToUpperInvariant();
                    TableMetaData newMetadata = new TableMetaData { Name = tableName, IsTenatSpecific= true }; 

                    dicTableMetadata.Add(tableName, newMetadata);
                    dicRetivalTable.Add(tableName, newMetadata);

                    // Removing each found name leaves in tempSearchTableList only the tables with
                    // no TenantId column, which the loop below records as not tenant-specific.
                    tempSearchTableList.Remove(tableName);
                }

                if (reader != null)
                {
                    reader.Close();
                }

                // Names that matched no row, including names of tables that do not exist, are
                // cached as not tenant-specific.
                foreach (string tableName in tempSearchTableList)
                {
                    TableMetaData newMetadata = new TableMetaData { Name = tableName, IsTenatSpecific = false };
                    dicTableMetadata.Add(tableName, newMetadata);
                    dicRetivalTable.Add(tableName, newMetadata);
                }



                // The cache entry is replaced only when something new was looked up; a request
                // answered fully from the cache leaves the cache untouched.
                CacheManager.RemoveFromCache(TableMetadataCacheKey);
                CacheManager.AddToCacheWithAutoRefresh(TableMetadataCacheKey, dicTableMetadata);
            }

            return dicRetivalTable;
        }

        /// <summary>
        /// Initilizes the table meta data.
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, TableMetaData> InitilizeTableMetaData()
        {
            Dictionary<string, TableMetaData> dicTableMetadata = new Dictionary<string, TableMetaData>();
            StringBuilder strSQl = new StringBuilder();
            // Rows are ordered by table name so that all columns of one table arrive together,
            // which the grouping loop below relies on.
            strSQl.Append("SELECT TABLE_NAME, COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA!='INFORMATION_SCHEMA' ORDER BY TABLE_NAME");
            Database db = CelloDbFactory.CreateDataBase(getConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSQl.ToString();
            dbCommand.CommandType = CommandType.Text;


            IDataReader reader = db.ExecuteReader(dbCommand);
            // tableName tracks the table whose rows were read last; it stays empty until the first
            // row.
            string tableName = string.Empty; ;


            dicTableMetadata = new Dictionary<string, TableMetaData>();


            Dictionary<string, List<string>> dicTableList = new Dictionary<string, List<string>>();
            while (reader.Read())
            {
                string curTableName = reader["TABLE_NAME"].ToString();
                string curColumnName = reader["COLUMN_NAME"].ToString();
                // Further columns of a table already seen are appended to its list, and the row
                // needs no other handling.
                if (dicTableList.ContainsKey(curTableName))
                {
                    dicTableList[curTableName].Add(curColumnName);
                    continue;
                }
                else if (!string.IsNullOrEmpty(tableName))
                { 
                    // The first row of a new table closes the previous one: its metadata is built
                    // from the columns gathered so far, before tableName moves on.
                    TableMetaData newMetadata = new TableMetaData();
                    newMetadata.Name = tableName.ToUpperInvariant();
                    // List.Contains compares exactly, so only a column spelled "TenantId" with
                    // this exact casing counts.
                    bool isTenantSpecific = dicTableList[tableName].Contains(TenantIdColumnName);
                    newMetadata.IsTenatSpecific = isTenantSpecific;
                    // Tables whose names differ only by case share one upper-cased key, and the
                    // first one reached is kept.
                    if (!dicTableMetadata.ContainsKey(newMetadata.Name))
                    {
                        dicTableMetadata.Add(newMetadata.Name, newMetadata);
                    }
                }

                tableName = curTableName;

                if (!dicTableList.ContainsKey(curTableName))
                {
                    dicTableList.Add(curTableName, new List<string>() { curColumnName });
                }
            }

            if (reader != null)
            {
                reader.Close();
            }

            return dicTableMetadata;
        }
    }

    /// <summary>
    /// Holds the cached answer for one table: Name is the upper-cased table name, and
    /// IsTenatSpecific tells whether a TenantId column was found.
    /// </summary>
    public class TableMetaData
    {
        public bool IsTenatSpecific { get; set; }

        public String Name { get; set; }
    }
}
