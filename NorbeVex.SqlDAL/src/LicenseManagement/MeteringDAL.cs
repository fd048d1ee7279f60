/*
 * Stores and queries per-tenant usage meters in two SQL databases: running totals in the Metering
 * table, reached through the NorbeVexConnectionString name, and single usage entries in the
 * MeteringLog table, reached through MeteringConnectionString. Each public method builds its SQL
 * text in a StringBuilder, binds values as parameters through DbHelper.AddParameter on a command
 * from the provider factory, and runs it with one Database call. Lists of tenants or usage codes
 * go through AddListParameters, which must be given the same command that later runs, because it
 * binds the values there and returns only their placeholder names. Reads fold rows into
 * dictionaries keyed by tenant, usage code or log ID.
 */
using NorbeVex.DAL;
using NorbeVex.DAL.LicenseManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.LicenseManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// This class handle Metering Management.
/// </summary>
namespace NorbeVex.SqlDAL.LicenseManagement
{
    /// <summary>
    /// Holds no instance state, so every call opens its own Database and command. Methods that
    /// touch Metering use GetConnectionStringName; methods that touch MeteringLog use
    /// GetMeteringConnectionStringName.
    /// </summary>
    public class MeteringDAL : IMeteringDAL
    {
        /// <summary>
        /// Allows only a letter or underscore followed by letters, digits, underscores or dots. For
        /// example, "ML.MeteringLog_Amount" matches, while "Amount DESC" or "Amount;" fail on the
        /// space or semicolon. SearchMeteringLog uses it to check the sort column before pasting it
        /// into ORDER BY, since a column name cannot be sent as a parameter.
        /// </summary>
        private static readonly Regex SortColumnPattern = new Regex(@"^[A-Za-z_][A-Za-z0-9_\.]*$");

        /// <summary>
        /// Names the connection used for the Metering totals table.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Names the connection used for the MeteringLog table.
        /// </summary>
        private static string GetMeteringConnectionStringName()
        {
            return "MeteringConnectionString";
        }

        /// <summary>
        /// Adds one parameter per value and returns the comma separated parameter names.
        /// </summary>
        private static string AddListParameters(string prefix, string[] values, Database database, DbCommand dbCommand)
        {
            // An empty list yields the literal '' so the caller's "IN (...)" is still valid SQL;
            // it then matches only rows whose column equals an empty string.
            if (values.Length == 0)
            {
                return "''";
            }

            List<string> parameterNames = new List<string>();
            for (int index = 0; index < values.Length; index++)
            {
                // Numbers the names from zero. For example, prefix "@usageCode" with values
                // {"a","b"} binds @usageCode0 and @usageCode1 and returns
                // "@usageCode0,@usageCode1". Callers use different prefixes in one command, so the
                // names do not collide.
                string parameterName = prefix + index.ToString(CultureInfo.InvariantCulture);
                DbHelper.AddParameter(parameterName, values[index], database, dbCommand);
                parameterNames.Add(parameterName);
            }
            return string.Join(",", parameterNames);
        }

        /// <summary>
        /// Increments the meter usage.
        /// </summary>
        /// <param name="tenantId">The tenant Id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        public bool IncrementMeterUsage(string tenantId, string usageCode, double amount)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            StringBuilder meterIdSql = new StringBuilder("SELECT M.Metering_ID from Metering AS M ");
            meterIdSql.Append(" WHERE Metering_TenantID = @tenantId AND M.Metering_UsageCode=@usageCode");

            DbCommand selectCommand = database.DbProviderFactory.CreateCommand();
            selectCommand.CommandText = meterIdSql.ToString();
            selectCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@usageCode", usageCode, database, selectCommand);
            DbHelper.AddParameter("@tenantId", tenantId, database, selectCommand);

            // Convert.ToString turns a missing row (null result) into an empty string, which picks
            // the insert branch below. If several rows match, the ID comes from the first one
            // returned.
            string meterId = Convert.ToString(database.ExecuteScalar(selectCommand));

            StringBuilder commandText = new StringBuilder();
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            // The insert leaves Metering_ID to the database and sets Metering_Status to 1 and the
            // creation time to the server's GETDATE().
            if (string.IsNullOrEmpty(meterId))
            {
                commandText.Append(" INSERT INTO Metering (Metering_TenantID,Metering_UsageCode,Metering_UsageAmount,Metering_CreatedBy,Metering_CreatedOn,Metering_Status)");
                commandText.Append(" VALUES (@tenantId, @usageCode,@amount, @createdBy, GETDATE(), 1)");
                DbHelper.AddParameter("@usageCode", usageCode, database, dbCommand);
                DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
                DbHelper.AddParameter("@createdBy", UserIdentity.UserId, database, dbCommand);
            }
            else
            {
                // The addition happens inside SQL, so the stored value is read and changed in one
                // statement rather than read into C# first.
                commandText.Append("UPDATE Metering SET Metering_UsageAmount = Metering_UsageAmount + @amount,").Append(" Metering_UpdatedOn = GETDATE(), Metering_UpdatedBy = @updatedBy WHERE Metering_ID = @meteringId ");
                DbHelper.AddParameter("@meteringId", meterId, database, dbCommand);
                DbHelper.AddParameter("@updatedBy", UserIdentity.UserId, database, dbCommand);
            }

            dbCommand.CommandText = commandText.ToString();
            dbCommand.CommandType = CommandType.Text;
            // @amount is bound after the branch because both the INSERT and the UPDATE text use
            // it.
            DbHelper.AddParameter("@amount", amount, database, dbCommand);
            return database.ExecuteNonQuery(dbCommand) == 1;
        }

        /// <summary>
        ///  Decrement the usage.
        /// </summary>
        /// <param name="tenantId">The tenant Id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        public bool DecrementMeterUsage(string tenantId, string usageCode, double amount)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            StringBuilder sql = new StringBuilder("UPDATE Metering SET Metering_UsageAmount = Metering_UsageAmount - @amount");
            sql.Append(" WHERE Metering_TenantID = @tenantId AND Metering_UsageCode=@usageCode");

            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sql.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@amount", amount, database, dbCommand);
            DbHelper.AddParameter("@usageCode", usageCode, database, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            return database.ExecuteNonQuery(dbCommand) == 1;
        }

        /// <summary>
        /// Resets the meter usage.
        /// </summary>
        /// <param name="tenantId">The tenant Id.</param>
        /// <param name="usageCodes">The usage codes.</param>
        public bool ResetMeterUsage(string tenantId, string[] usageCodes)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            // AddListParameters binds @usageCode0, @usageCode1 and so on into dbCommand while the
            // SQL string is built, so the command must not be replaced afterwards.
            string sql = "UPDATE Metering SET Metering_UsageAmount = 0 WHERE Metering_UsageCode in (" + AddListParameters("@usageCode", usageCodes, database, dbCommand) + ") AND Metering_TenantID = @tenantId";

            dbCommand.CommandText = sql;
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            return database.ExecuteNonQuery(dbCommand) > 0;
            
        }

        /// <summary>
        ///  Gets the meter usages.
        /// </summary>
        /// <param name="tenantId">The tenant Id.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <returns></returns>
        public double GetMeterUsage(string tenantId, string usageCode)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT SUM(M.Metering_UsageAmount) AS UsageAmount FROM Metering AS M ").Append(" WHERE Metering_TenantID = @tenantId AND M.Metering_UsageCode=@usageCode");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sql.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@usageCode", usageCode, database, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);

            object amount = database.ExecuteScalar(dbCommand);

            // DBNull comes back when no row matches the tenant and code (or all amounts are NULL);
            // it is reported as 0 rather than raising an error on conversion.
            if (!(amount is DBNull))
                return Convert.ToDouble(amount);
            else
                return 0;
        }

        /// <summary>
        ///  Gets the meter usages.
        /// </summary>
        /// <param name="tenantId">The tenant Id.</param>
        /// <param name="usageCodes">The usage codes.</param>
        /// <returns></returns>
        public Dictionary<string,double> GetMeterUsages(string tenantId, string[] usageCodes)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT M.Metering_UsageCode AS UsageCode, SUM(M.Metering_UsageAmount) AS UsageAmount FROM Metering AS M ").AppendFormat(" WHERE Metering_TenantID = @tenantId AND M.Metering_UsageCode IN ({0})", AddListParameters("@usageCode", usageCodes, database, dbCommand)).Append(" GROUP BY M.Metering_UsageCode");

            dbCommand.CommandText = sql.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);

            Dictionary<string, double> usages = new Dictionary<string, double>();
            using (IDataReader reader = database.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    // GROUP BY on the usage code gives each code at most one row, which keeps
                    // Dictionary.Add from seeing the same key twice.
                    usages.Add(reader["UsageCode"].ToString(), DbHelper.ToDouble(reader, "UsageAmount"));
                }
            }
            return usages;
        }

        /// <summary>
        /// Gets the tenant wise meter usages.
        /// </summary>
        /// <param name="tenantIds">The tenant ids.</param>
        /// <param name="usageCodes">The usage codes.</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string,double>> GetTenantWiseMeterUsages(string[] tenantIds, string[] usageCodes)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            StringBuilder sql = new StringBuilder();
            // Both lists are bound on the same command under different prefixes, for example
            // @tenantId0 and @usageCode0, so their placeholders stay distinct.
            sql.Append("SELECT M.Metering_TenantID AS TenantId,M.Metering_UsageCode AS UsageCode, SUM(M.Metering_UsageAmount) AS UsageAmount FROM Metering AS M ").AppendFormat(" WHERE M.Metering_TenantID IN ({0}) AND M.Metering_UsageCode IN ({1})", AddListParameters("@tenantId", tenantIds, database, dbCommand), AddListParameters("@usageCode", usageCodes, database, dbCommand)).Append(" GROUP BY M.Metering_UsageCode, M.Metering_TenantID");

            dbCommand.CommandText = sql.ToString();
            dbCommand.CommandType = CommandType.Text;

            Dictionary<string, Dictionary<string, double>> usageDetails = new Dictionary<string, Dictionary<string, double>>();
            using (IDataReader reader = database.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    string tenantId = reader["TenantId"].ToString();
                    string usageCode = reader["UsageCode"].ToString();
                    double amount = DbHelper.ToDouble(reader, "UsageAmount");
                    // The inner dictionary is created the first time a tenant appears. Rows arrive
                    // grouped per tenant and code, so the second check normally always adds.
                    if (!usageDetails.ContainsKey(tenantId))
                    {
                        usageDetails.Add(tenantId, new Dictionary<string, double>());
                    }
                    if (!usageDetails[tenantId].ContainsKey(usageCode))
                    {
                        usageDetails[tenantId].Add(usageCode, amount);
                    }
                }
            }
            return usageDetails;
        }
        /// <summary>
        ///  Searches for the usage.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        public UsageSearchResult SearchUsageDetails(UsageSearchCondition searchCondition)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            StringBuilder sql = new StringBuilder("SELECT SUM(M.Metering_UsageAmount) AS Amount, M.Metering_UsageCode AS UsageCode,");
            sql.Append(" M.Metering_TenantID AS TenantId").Append(" FROM Metering AS M");

            // FromSearchCondition adds its parameters to this dbCommand, so it must be called with
            // the command that will execute the text.
            sql.Append(FromSearchCondition(searchCondition, database, dbCommand));
            sql.Append(" GROUP BY M.Metering_TenantID, M.Metering_UsageCode ");
            sql.Append(" ORDER BY M.Metering_UsageCode");

            dbCommand.CommandText = sql.ToString();
            dbCommand.CommandType = CommandType.Text;

            UsageSearchResult usageSearchResult = new UsageSearchResult();
            // The count is over ungrouped Metering rows with a non-null amount, not over tenant
            // and code groups. For example, three rows for one tenant and code give TotalCount 3
            // but one Result entry.
            usageSearchResult.TotalCount = GetTotalCount(searchCondition);
            if (usageSearchResult.TotalCount > 0)
            {
                usageSearchResult.Result = new System.Collections.ObjectModel.Collection<UsageDetail>();
                using (IDataReader reader = database.ExecuteReader(dbCommand))
                {
                    while (reader.Read())
                    {
                        UsageDetail usageDetail = GetUsageDetailsFromReader(reader);
                        usageSearchResult.Result.Add(usageDetail);
                    }
                }
            }

            return usageSearchResult;
        }

        /// <summary>
        /// Uses its own Database and command, so FromSearchCondition runs again here to bind the
        /// same filter parameters on this command.
        /// </summary>
        private static int GetTotalCount(UsageSearchCondition searchCondition)
        {
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            StringBuilder sqlCount = new StringBuilder("SELECT COUNT(M.Metering_UsageAmount) AS Count");
            sqlCount.Append(" FROM Metering AS M");

            sqlCount.Append(FromSearchCondition(searchCondition, database, dbCommand));

            dbCommand.CommandText = sqlCount.ToString();
            dbCommand.CommandType = CommandType.Text;

            return Convert.ToInt32(database.ExecuteScalar(dbCommand));
        }

        private static string FromSearchCondition(UsageSearchCondition searchCondition, Database db, DbCommand dbCommand)
        {
            // "1=1" lets each optional filter below start with AND whether or not an earlier one
            // was added. With no codes and no tenant, the search covers the whole Metering table.
            StringBuilder sbFromCondition = new StringBuilder(" WHERE 1=1");
            if (searchCondition.UsageCodes != null && searchCondition.UsageCodes.Length > 0)
            {
                // A null or empty UsageCodes array skips this filter entirely instead of producing
                // IN ('').
                sbFromCondition.Append(" AND M.Metering_UsageCode IN (" + AddListParameters("@usageCode", searchCondition.UsageCodes, db, dbCommand) + ") ");
            }
            if (!string.IsNullOrEmpty(searchCondition.TenantId))
            {
                sbFromCondition.Append(" AND Metering_TenantID = @tenantId");
                DbHelper.AddParameter("@tenantId", searchCondition.TenantId, db, dbCommand);
            }
            return sbFromCondition.ToString();
        }

        /// <summary>
        /// Reads the column aliases TenantId, UsageCode and Amount set in SearchUsageDetails'
        /// SELECT; renaming an alias there breaks this mapping.
        /// </summary>
        private static UsageDetail GetUsageDetailsFromReader(IDataReader reader)
        {
            return new UsageDetail()
            {
                TenantId = reader["TenantId"].ToString(),
                UsageCode = reader["UsageCode"].ToString(),
                Amount = DbHelper.ToDouble(reader, "Amount")
            };
        }

        /// <summary>
        /// Inserts the log metering details.
        /// </summary>
        /// <param name="tenantIdentifier">The tenant identifier.</param>
        /// <param name="usageCode">The usage code.</param>
        /// <param name="amount">The amount.</param>
        /// <param name="logDate">The logged date.</param>
        public string InsertLogMeteringDetails(string tenantIdentifier, string usageCode, double amount, DateTime logDate)
        {
            StringBuilder sbQuery = new StringBuilder("INSERT INTO MeteringLog(MeteringLog_UsageCode,MeteringLog_Amount,MeteringLog_TenantID,");
            // OUTPUT Inserted.MeteringLog_ID makes the INSERT itself return the generated key as a
            // result row, which ExecuteScalar reads without a second query.
            sbQuery.Append(" MeteringLog_LoggedBy,MeteringLog_LoggedDate) OUTPUT Inserted.MeteringLog_ID").Append(" VALUES (@usageCode,@amount,@tenantId,@loggedBy,@logDate);");

            Database database = CelloDbFactory.CreateDataBase(GetMeteringConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sbQuery.ToString();
            DbHelper.AddParameter("@usageCode", usageCode, database, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantIdentifier, database, dbCommand);
            DbHelper.AddParameter("@amount", amount, database, dbCommand);
            DbHelper.AddParameter("@loggedBy", UserIdentity.UserId, database, dbCommand);
            DbHelper.AddParameter("@logDate", logDate, database, dbCommand);
            return Convert.ToString(database.ExecuteScalar(dbCommand));
        }

        /// <summary>
        /// Gets the meter log details.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        public Dictionary<string, List<MeteringLog>> GetMeteringLogDetails(string tenantId, DateTime? startDate, DateTime? endDate)
        {
            Database database = CelloDbFactory.CreateDataBase(GetMeteringConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            // The statement opens with the tenant condition, so the optional date filters can each
            // append starting with AND.
            StringBuilder sbQuery = new StringBuilder("SELECT * FROM MeteringLog WHERE MeteringLog_TenantID=@tenantId ");
            if (startDate.HasValue)
            {
                sbQuery.Append(" AND MeteringLog_LoggedDate >= @startDate ");
                DbHelper.AddParameter("@startDate", startDate, database, dbCommand);
            }
            if (endDate.HasValue)
            {
                sbQuery.Append(" AND MeteringLog_LoggedDate <= @endDate ");
                DbHelper.AddParameter("@endDate", endDate, database, dbCommand);
            }

            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);

            Dictionary<string, List<MeteringLog>> meteringLogDetails = new Dictionary<string, List<MeteringLog>>();

            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    MeteringLog meteringLog = GetMeteringDetailsFromReader(dataReader);
                    // A list is created on the first entry seen for a usage code; later entries
                    // for that code are appended to it.
                    if (meteringLogDetails.ContainsKey(meteringLog.UsageCode))
                    {
                        meteringLogDetails[meteringLog.UsageCode].Add(meteringLog);
                    }
                    else
                    {
                        meteringLogDetails.Add(meteringLog.UsageCode, new List<MeteringLog> { meteringLog });
                    }
                }
            }

            return meteringLogDetails;
        }

        /// <summary>
        /// Returns one page of log entries for a tenant and one usage code, keyed by log ID. When
        /// SetTotalCount is set, it also counts every matching entry before paging. Dates equal to
        /// DateTime.MinValue mean no bound on that side.
        /// </summary>
        public MeteringSearchResult SearchMeteringLog(MeteringSearchCondition meteringSearchCondition)
        {
            var db = CelloDbFactory.CreateDataBase(GetMeteringConnectionStringName());
            var dbCommand = db.DbProviderFactory.CreateCommand();

            // SortString carries the column and SortExpression carries the direction. A missing or
            // non-matching column falls back to MeteringLog_LoggedDate.
            string sortExpression = string.IsNullOrEmpty(meteringSearchCondition.SortString) ? "MeteringLog_LoggedDate" : meteringSearchCondition.SortString;
            if (!SortColumnPattern.IsMatch(sortExpression))
            {
                sortExpression = "MeteringLog_LoggedDate";
            }
            string sortOrder = meteringSearchCondition.SortExpression ?? "DESC";
            // Any direction other than "DESC" (ignoring case and surrounding spaces) becomes ASC,
            // so only these two words reach the SQL.
            sortOrder = string.Equals(sortOrder.Trim(), "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";

            // ROW_NUMBER numbers the filtered rows in sort order. The outer query then selects a
            // page by RowNumber, which the inner query's ML.* alone could not filter on.
            StringBuilder sbQuery = new StringBuilder(" SELECT ROW_NUMBER() over(order by " + sortExpression + " " + sortOrder + ") as RowNumber, ML.* FROM MeteringLog as ML WHERE MeteringLog_TenantID=@tenantId and MeteringLog_UsageCode=@MeteringLog_UsageCode ");
            if (meteringSearchCondition.StartDate != DateTime.MinValue)
            {
                sbQuery.Append(" AND MeteringLog_LoggedDate >= @startDate ");
                DbHelper.AddParameter("@startDate", meteringSearchCondition.StartDate, db, dbCommand);
            }
            if (meteringSearchCondition.EndDate != DateTime.MinValue)
            {
                sbQuery.Append(" AND MeteringLog_LoggedDate <= @endDate ");
                DbHelper.AddParameter("@endDate", meteringSearchCondition.EndDate, db, dbCommand);
            }

            StringBuilder sql = new StringBuilder("SELECT MeteringLog_ID, MeteringLog_UsageCode, MeteringLog_Amount, MeteringLog_TenantID, MeteringLog_LoggedBy, MeteringLog_LoggedDate" +
                                    " from ( " + sbQuery.ToString() + " ) as  " + "MeteringLog");

            //Add page filter
            if (meteringSearchCondition.PageNumber > 0)
            {
                // The first row of page N is (N - 1) * PageSize + 1. For example, PageNumber 3 and
                // PageSize 10 give RowNumber >= 21.
                sql.Append(" WHERE RowNumber >= "
                    + ((meteringSearchCondition.PageNumber - 1) * meteringSearchCondition.PageSize + 1));
            }
            // The upper bound is PageSize * PageNumber, so the same example ends at RowNumber <=
            // 30. When the product is zero, for example PageNumber 0, no paging is applied and
            // every matching row is returned.
            if ((meteringSearchCondition.PageSize * meteringSearchCondition.PageNumber) > 0)
            {
                if (sbQuery.Length > 0)
                    sql.Append(" AND ");

                sql.Append(" RowNumber <= " + meteringSearchCondition.PageSize * meteringSearchCondition.PageNumber);
            }

            dbCommand.CommandText = sql.ToString();
            dbCommand.CommandType = CommandType.Text;
            // The tenant and usage code parameters are bound after the text is set; they belong to
            // the inner query that sbQuery holds.
            DbHelper.AddParameter("@tenantId", meteringSearchCondition.TenantId, db, dbCommand);
            DbHelper.AddParameter("@MeteringLog_UsageCode", meteringSearchCondition.UsageCode, db, dbCommand);

            Dictionary<string, MeteringLog> meteringLogCollection = new Dictionary<string, MeteringLog>();

            using (var reader = db.ExecuteReader(dbCommand))
            {
                while (reader.Read())
                {
                    var meteringLog = GetMeteringDetailsFromReader(reader);
                    // Keyed by MeteringLog_ID, so a repeated ID would make Add throw; each log row
                    // has one ID.
                    meteringLogCollection.Add(meteringLog.Id, meteringLog);
                }
            }

            MeteringSearchResult searchResults = new MeteringSearchResult
            {
                Result = meteringLogCollection
            };
            //Get total count for paging
            if (meteringSearchCondition.SetTotalCount)
            {
                // The count wraps sbQuery, the unpaged inner query, so it counts all matching
                // entries rather than only the current page. It reuses dbCommand, so the tenant,
                // usage code and date parameters that are already bound still apply.
                var fetchQuery = new FetchQuery(GetConnectionStringName());
                fetchQuery.SelectCondition = new StringBuilder("SELECT COUNT(*) FROM ( " + sbQuery.ToString() + " ) TotalCountTable");
                dbCommand.CommandText = fetchQuery.ToString();
                dbCommand.CommandType = CommandType.Text;
                dbCommand.Connection.Open();
                searchResults.TotalCount = Convert.ToInt32(dbCommand.ExecuteScalar(), CultureInfo.InvariantCulture);
                dbCommand.Connection.Close();
            }

            return searchResults;
        }

        /// <summary>
        /// Gets the usage amount.
        /// </summary>
        /// <param name="usageCodes">The usage codes.</param>
        /// <param name="fromDate">From date.</param>
        /// <param name="toDate">To date.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        public Dictionary<string, double> GetUsageAmount(string[] usageCodes, DateTime? fromDate, DateTime? toDate, string tenantId)
        {
            Dictionary<string, double> usageDetails = new Dictionary<string, double>();

            Database database = CelloDbFactory.CreateDataBase(GetMeteringConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            // The sum column has no alias, so the loop below reads both columns by position 0 and
            // 1.
            StringBuilder sbQuery = new StringBuilder("SELECT MeteringLog_UsageCode, SUM(MeteringLog_Amount) from MeteringLog");
            sbQuery.Append(" WHERE MeteringLog_TenantID = @tenantId");
            if (usageCodes != null && usageCodes.Length > 0)
            {
                sbQuery.AppendFormat(" AND MeteringLog_UsageCode IN ({0})", AddListParameters("@usageCode", usageCodes, database, dbCommand));
            }
            if (fromDate.HasValue && fromDate.Value != DateTime.MinValue)
            {
                sbQuery.Append(" AND MeteringLog_LoggedDate >= @startDate ");
                DbHelper.AddParameter("@startDate", fromDate.Value, database, dbCommand);
            }
            if (toDate.HasValue && toDate.Value != DateTime.MinValue)
            {
                sbQuery.Append(" AND MeteringLog_LoggedDate <= @endDate ");
                DbHelper.AddParameter("@endDate", toDate.Value, database, dbCommand);
            }
            sbQuery.Append(" GROUP BY MeteringLog_UsageCode");

            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    var usageCode = dataReader.GetString(0);
                    // GROUP BY makes each code appear once; the check keeps Add from throwing if a
                    // code were returned twice.
                    if (!usageDetails.ContainsKey(usageCode))
                        usageDetails.Add(usageCode, Convert.ToDouble(dataReader[1]));
                }
            }

            return usageDetails;

        }

        /// <summary>
        /// Same as GetUsageAmount but for several tenants, returning tenant -&gt; (usage code -&gt;
        /// summed amount). Unlike the code list, an empty tenant array still adds a filter,
        /// becoming IN ('') and normally matching nothing.
        /// </summary>
        public Dictionary<string, Dictionary<string, double>> GetTenantWiseUsageAmount(string[] usageCodes, DateTime? fromDate, DateTime? toDate, string[] tenantIds)
        {
            Dictionary<string, Dictionary<string, double>> usageDetails = new Dictionary<string, Dictionary<string, double>>();

            Database database = CelloDbFactory.CreateDataBase(GetMeteringConnectionStringName());
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();

            StringBuilder sbQuery = new StringBuilder("SELECT MeteringLog_TenantID, MeteringLog_UsageCode, SUM(MeteringLog_Amount) from MeteringLog");
            sbQuery.AppendFormat(" WHERE MeteringLog_TenantID IN ({0})", AddListParameters("@tenantId", tenantIds, database, dbCommand));
            if (usageCodes != null && usageCodes.Length > 0)
            {
                sbQuery.AppendFormat(" AND MeteringLog_UsageCode IN ({0})", AddListParameters("@usageCode", usageCodes, database, dbCommand));
            }
            if (fromDate.HasValue && fromDate.Value != DateTime.MinValue)
            {
                sbQuery.Append(" AND MeteringLog_LoggedDate >= @startDate ");
                DbHelper.AddParameter("@startDate", fromDate.Value, database, dbCommand);
            }
            if (toDate.HasValue && toDate.Value != DateTime.MinValue)
            {
                sbQuery.Append(" AND MeteringLog_LoggedDate <= @endDate ");
                DbHelper.AddParameter("@endDate", toDate.Value, database, dbCommand);
            }
            sbQuery.Append(" GROUP BY MeteringLog_UsageCode, MeteringLog_TenantID");

            dbCommand.CommandText = sbQuery.ToString();
            dbCommand.CommandType = CommandType.Text;
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    // Columns are read by position in the SELECT order: tenant, code, then the
                    // unaliased sum.
                    var tenantId = dataReader[0].ToString();
                    var usageCode = dataReader[1].ToString();
                    var amount = Convert.ToDouble(dataReader[2]);

                    if (!usageDetails.ContainsKey(tenantId))
                        usageDetails.Add(tenantId, new Dictionary<string, double>());
                    if (!usageDetails[tenantId].ContainsKey(usageCode))
                        usageDetails[tenantId].Add(usageCode, amount);
                }
            }

            return usageDetails;

        }

        private static MeteringLog GetMeteringDetailsFromReader(IDataReader dataReader)
        {
            return new MeteringLog()
            {
                Id = dataReader["MeteringLog_ID"].ToString(),
                UsageCode = dataReader["MeteringLog_UsageCode"].ToString(),
                TenantId = dataReader["MeteringLog_TenantID"].ToString(),
                LoggedDate = Convert.ToDateTime(dataReader["MeteringLog_LoggedDate"]),
                LoggedBy = dataReader["MeteringLog_LoggedBy"].ToString(),
                Amount = Convert.ToDouble(dataReader["MeteringLog_Amount"], CultureInfo.InvariantCulture),
            };
        }
    }
}
