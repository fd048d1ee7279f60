/*
 * Stores and reads federation metadata rows in the FederationMetadata SQL table through the
 * NorbeVex.DAL query objects and DBAccess. Save inserts one row and returns its new Id. Get builds
 * a SELECT from a search condition in two matching passes: InitializeFilters writes the WHERE
 * fragments and PopulateParamters adds the parameters they name. FillMetadataFromReader then turns
 * the row into a FedMetaData, rebuilding its certificates from the JSON in the Value column.
 * Delete removes a row by Id.
 */
using NorbeVex.AuthServer.Core.Ancilliary;
using NorbeVex.AuthServer.Core.DAL;
using NorbeVex.AuthServer.Core.Factories;
using NorbeVex.AuthServer.Core.Models;
using NorbeVex.AuthServer.Core.Models.Metadata;
using NorbeVex.DAL;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using System.IdentityModel.Tokens;

namespace NorbeVex.AuthServer.Core.SqlDAL
{
    public partial class FederationMetadataDAL : IFederationMetadataDAL
    {
        #region private fields
        /// <summary>
        /// The "F" enum format writes the member name, not the number, so the Conjunction value can
        /// be placed straight into the SQL text.
        /// </summary>
        private const string EnumFullNameFormatter = "F";
        #endregion

        #region Connection Info
        /// <summary>
        /// The same fixed value goes to every query object and DBAccess in this class, so all calls
        /// use one connection setting.
        /// </summary>
        private static string FedMetadataConnectionString
        {
            get { return "NorbeVexConnectionString"; }
        }
        #endregion

        #region IFederationMetadataDAL members

        /// <summary>
        /// Returns the Id that SQL Server generates for the new row, read from the OUTPUT clause.
        /// </summary>
        public string Save(FedMetaData metaData)
        {
            var query = new StringBuilder();

            // OUTPUT Inserted.Id hands back the generated key in the same statement, so no second
            // query is needed to find the row.
            query.Append("INSERT INTO [FederationMetadata]([TenantId],[TenantCodeString],[ClientId],[Value],[RequireRefresh],[LastRefreshedOn],[Issuer],[Status],[MetadataUrl]) OUTPUT Inserted.Id ");
            // LastRefreshedOn is set by the server clock and Status is always written as 1, so new
            // rows are active at once and Get can find them.
            query.Append(" VALUES(@tenantId, @tenantCodeString,@clientid,@value,@refreshReqd,GETDATE(),@issuer,1,@url) ");

            var insertQuery = new InsertQuery(FedMetadataConnectionString) { QueryWithCondition = query };

            insertQuery.AddParameter("@tenantId", metaData.TenantId);
            // CompanyCode and Issuer go through AddNullableParameter, while the other values use
            // AddParameter.
            insertQuery.AddNullableParameter("@tenantCodeString", metaData.CompanyCode);
            insertQuery.AddParameter("@clientid", metaData.ClientId);
            insertQuery.AddParameter("@value", metaData.Value);
            insertQuery.AddParameter("@refreshReqd", metaData.RequiresRefresh);
            insertQuery.AddNullableParameter("@issuer", metaData.Issuer);
            insertQuery.AddParameter("@url", metaData.MetadataUrl);

            var dbAccess = new DBAccess(FedMetadataConnectionString);

            // The column name "Id" must match the column named in the OUTPUT clause above.
            var id = dbAccess.InsertAndReturnGUID(insertQuery, "Id");
            return id;
        }

        public FedMetaData Get(FedMetadataSearchCondition searchCondition)
        {
            var query = new StringBuilder();

            // Only rows with Status = 1 are searched, and TOP(1) with no ORDER BY returns
            // whichever matching row the server picks first.
            query.Append("SELECT TOP(1) * FROM [FederationMetadata] Where Status = 1 ");

            // The filter text and the parameters are built in two separate passes, so any filter
            // added to InitializeFilters also needs its parameter in PopulateParamters.
            InitializeFilters(searchCondition, query);

            var queryBuilder = new FetchQuery(FedMetadataConnectionString) { SelectCondition = query };

            PopulateParamters(searchCondition, queryBuilder);

            using (var dataReader = new DBAccess(FedMetadataConnectionString).ExecuteReader(queryBuilder))
            {
                FedMetaData metaData = null;
                // At most one row comes back because of TOP(1), so metaData stays null when
                // nothing matches.
                while (dataReader.Read())
                {
                    metaData = FillMetadataFromReader(dataReader);
                }
                return metaData;
            }
        }

        public int Delete(string Id)
        {
            var query = new StringBuilder();
            query.Append("DELETE FROM [FederationMetadata] Where Id = @id");

            var deleteQuery = new DeleteQuery(FedMetadataConnectionString) { QueryWithCondition = query };

            deleteQuery.AddParameter("@id", Id);

            // Returns the value reported by ExecuteNonQuery for the delete.
            return new DBAccess(FedMetadataConnectionString).ExecuteNonQuery(deleteQuery);
        }
        #endregion

        #region private methods
        private static FedMetaData FillMetadataFromReader(IDataReader dataReader)
        {
            if (dataReader.IsClosed)
            {
                return null;
            }

            // The Value column holds a JSON list of X509 certificates, written by whoever called
            // Save.
            var value = Convert.ToString(dataReader["Value"]);

            // Each certificate from the JSON becomes one X509SecurityToken in Tokens.
            var certs = JsonSerializerFactory.DeserializeFromString<List<X509Certificate2>>(value);

            return new FedMetaData
            {
                Id = Convert.ToString(dataReader["Id"]),
                TenantId = Convert.ToString(dataReader["TenantId"]),
                CompanyCode = Convert.ToString(dataReader["TenantCodeString"]),
                ClientId = Convert.ToString(dataReader["ClientId"]),
                RequiresRefresh = Convert.ToBoolean(dataReader["RequireRefresh"] ?? "false"),
                LastRefreshedOn = Convert.ToDateTime(dataReader["LastRefreshedOn"]),
                MetadataUrl = Convert.ToString(dataReader["MetadataUrl"]),
                Issuer = Convert.ToString(dataReader["Issuer"]),
                Status = Convert.ToBoolean(dataReader["Status"]),
                Tokens = certs.Select(x => new X509SecurityToken(x)).ToList()
            };
        }

        private static void InitializeFilters(FedMetadataSearchCondition searchCondition, StringBuilder query)
        {
            // The start length lets each clause tell whether it is the first filter. The first one
            // opens the group with "AND (" and each later one is joined by the Conjunction name.
            var start = query.Length;
            if (!String.IsNullOrEmpty(searchCondition.TenantId))
            {
                // For example, with TenantId and ClientId set, this appends "AND ( TenantId =
                // @tenantId " and then the Conjunction name plus "ClientId = @clientid ". The
                // closing ") " is added below, so the whole group is ANDed with Status = 1.
                query.AppendFormat(CultureInfo.InvariantCulture, "{0} TenantId = @tenantId ", query.Length == start ? "AND (" : searchCondition.Conjunction.ToString(EnumFullNameFormatter));
            }
            if (!String.IsNullOrEmpty(searchCondition.CompanyCode))
            {
                query.AppendFormat(CultureInfo.InvariantCulture, " {0} TenantCodeString = @companycode ", query.Length == start ? "AND (" : searchCondition.Conjunction.ToString(EnumFullNameFormatter));
            }
            if (!String.IsNullOrEmpty(searchCondition.ClientId))
            {
                query.AppendFormat(CultureInfo.InvariantCulture, " {0} ClientId = @clientid ", query.Length == start ? "AND (" : searchCondition.Conjunction.ToString(EnumFullNameFormatter));
            }
            if (!String.IsNullOrEmpty(searchCondition.Id))
            {
                query.AppendFormat(CultureInfo.InvariantCulture, " {0} Id = @id ", query.Length == start ? "AND (" : searchCondition.Conjunction.ToString(EnumFullNameFormatter));
            }
            if (!String.IsNullOrEmpty(searchCondition.Issuer))
            {
                query.AppendFormat(CultureInfo.InvariantCulture, " {0} Issuer = @issuer ", query.Length == start ? "AND (" : searchCondition.Conjunction.ToString(EnumFullNameFormatter));
            }
            // The parenthesis is closed only if at least one filter was written. With an empty
            // condition the query stays "... Where Status = 1 ".
            if (query.Length > start)
            {
                query.Append(") ");
            }
        }

        private static void PopulateParamters(FedMetadataSearchCondition searchCondition, FetchQuery fetchQuery)
        {
            // Each check here repeats the one in InitializeFilters, so a parameter is added
            // exactly when its placeholder is in the SQL.
            if (!String.IsNullOrEmpty(searchCondition.TenantId))
            {
                fetchQuery.AddParameter("@tenantId", searchCondition.TenantId);
            }
            if (!String.IsNullOrEmpty(searchCondition.CompanyCode))
            {
                fetchQuery.AddParameter("@companycode", searchCondition.CompanyCode);
            }
            if (!String.IsNullOrEmpty(searchCondition.ClientId))
            {
                fetchQuery.AddParameter("@clientid", searchCondition.ClientId);
            }
            if (!String.IsNullOrEmpty(searchCondition.Id))
            {
                fetchQuery.AddParameter("@id", searchCondition.Id);
            }
            if (!String.IsNullOrEmpty(searchCondition.Issuer))
            {
                fetchQuery.AddParameter("@issuer", searchCondition.Issuer);
            }
        }
        #endregion
    }
}
