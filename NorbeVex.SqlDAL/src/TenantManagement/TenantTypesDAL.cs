/*
 * Keeps the many-to-many mapping between tenant codes and tenant types in TenantDetailsTenantType,
 * reading type details from TenantTypes. GetTenantTypes batches many tenant codes into one IN
 * query and groups the rows per code. MapTenantTypes reconciles one tenant against a wanted list:
 * it reads the current mappings through DoSearch, inserts the missing ones and deletes the
 * leftovers. Each write and the DoSearch read go through DBAccess without tenant context, between
 * Context.ElevatePrivilege and a finally that clears it. Of the EntityDAL overrides, search,
 * delete and soft delete do work, while create, fetch and update return defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using NorbeVex.DAL;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using NorbeVex.Model.TenantManagement;

namespace NorbeVex.SqlDAL.TenantManagement
{
	/// <summary>
	/// DAL class for TenantTypes
	/// </summary>
	public class TenantTypesDAL : EntityDAL<TenantType>, ITenantTypesDAL
	{
		/// <summary>
		/// Return the connection string name
		/// </summary>
		/// <returns>Connection string</returns>
		private static string GetConnectionStringName()
		{
			// Every database handle and query object in this class is built from this one name.
			return "NorbeVexConnectionString";
		}
		/// <summary>
		/// Get tenanttypes for the given tenant codes
		/// </summary>
		/// <param name="tenantIds">tenantIDs</param>
		/// <returns>returns the tenant codes and there associated tenanttypes</returns>
		public Dictionary<string, List<TenantType>> GetTenantTypes(string[] tenantIds)
		{
			// One numbered parameter name per tenant id. Example: three ids give @TenantId0,
			// @TenantId1 and @TenantId2, matched by index to the values in the loop below.
			List<string> parameterNames = new List<string>();
			for (int index = 0; index < tenantIds.Length; index++)
			{
				parameterNames.Add("@TenantId" + index);
			}

			// An empty id array yields IN (''), which keeps the SQL valid and matches only a code
			// equal to the empty string. DISTINCT stops a type mapped twice to the same tenant
			// from appearing twice.
			string strQuery = @"SELECT DISTINCT TenantType_ID,TenantType_Name,TenantType_AccessLevel,
                                TenantType_CreatedBy,TenantType_CreatedOn,TenantType_UpdatedBy,
                                TenantType_UpdatedOn,TenantType_Status,TenantDetailsTenantType_Tenant_Code as TenantID
                                FROM TenantTypes AS tt 
                                INNER JOIN TenantDetailsTenantType td
                                ON  td.TenantDetailsTenantType_TenantType_ID = tt.TenantType_ID 
                                AND td.TenantDetailsTenantType_Tenant_Code IN (" + (parameterNames.Count > 0 ? string.Join(",", parameterNames) : "''") + ")";

			// Every requested code is seeded with an empty list, so tenants with no mapped types
			// still appear in the result. A repeated code in the input makes Dictionary.Add throw.
			Dictionary<string, List<TenantType>> tenantTypes = new Dictionary<string, List<TenantType>>();
			foreach (string tenantCode in tenantIds)
			{
				tenantTypes.Add(tenantCode, new List<TenantType>());
			}
			Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
			dbCommand.CommandText = strQuery;
			dbCommand.CommandType = CommandType.Text;
			for (int index = 0; index < tenantIds.Length; index++)
			{
				DbParameter tenantParam = db.DbProviderFactory.CreateParameter();
				tenantParam.ParameterName = parameterNames[index];
				tenantParam.Value = tenantIds[index];
				dbCommand.Parameters.Add(tenantParam);
			}
			// The using block disposes the reader even though the return sits inside it.
			using (IDataReader reader = db.ExecuteReader(dbCommand))
			{
				while (reader.Read())
				{
					// The ToShort, ToDateTime and ToBool reader helpers read by column name.
					TenantType tenantType = new TenantType
					{
						ID = reader["TenantType_ID"].ToString(),
						Name = reader["TenantType_Name"].ToString(),
						AccessLevel = reader.ToShort("TenantType_AccessLevel"),
						CreatedBy = reader["TenantType_CreatedBy"].ToString(),
						CreatedOn = reader.ToDateTime("TenantType_CreatedOn"),
						UpdatedBy = reader["TenantType_UpdatedBy"].ToString(),
						UpdatedOn = reader.ToDateTime("TenantType_UpdatedOn"),
						Status = reader.ToBool("TenantType_Status")
					};
					// TenantID is the alias given to the mapping table's tenant code. The
					// dictionary compares keys ordinally, so a row is kept only when its code
					// exactly matches a requested key.
					string tenantId = reader["TenantID"].ToString();
					if (tenantTypes.ContainsKey(tenantId))
					{
						tenantTypes[tenantId].Add(tenantType);
					}

				}
				return tenantTypes;
			}
		}
		/// <summary>
		/// Maps the tenant types to the given tenant code
		/// </summary>
		/// <param name="tenantCode">Tenant code</param>
		/// <param name="tenantTypes">TenantTypes</param>
		public void MapTenantTypes(string tenantCode, string[] tenantTypes)
		{
			// The search is filtered to this tenant, so the result holds the types currently
			// mapped to it, keyed by type id.
			DataSearchRequest searchRequest = new DataSearchRequest(new TenantTypeSearchCondition() { TenantId = tenantCode });
			Dictionary<string, TenantType> existingTenantTypes = DoSearch(searchRequest);
			// The column and value lists are built once and assigned to every InsertQuery in the
			// loop.
			StringBuilder insertColumns = new StringBuilder();
			insertColumns.Append(@" (TenantDetailsTenantType_Tenant_Code,TenantDetailsTenantType_TenantType_ID,
                            TenantDetailsTenantType_Priority,TenantDetailsTenantType_CreatedBy,
                            TenantDetailsTenantType_CreatedOn) ");

			StringBuilder insertValues = new StringBuilder();
			insertValues.Append(" (@Tenant_Code,@TenantType_ID,@Priority,@CreatedBy,@CreatedOn) ");

			//DA call object
			DBAccess oDAL = new DBAccess(GetConnectionStringName());

			// Reconciles the wanted list with the current one. Example: existing {A, B} and
			// tenantTypes [B, C] removes B from the existing set, inserts C, and afterwards
			// deletes the mapping to A.
			foreach (string tenantType in tenantTypes)
			{
				if (existingTenantTypes.ContainsKey(tenantType))
				{
					// Removing a wanted type here means that whatever is still in the dictionary
					// after the loop is unwanted.
					existingTenantTypes.Remove(tenantType);
				}
				else
				{
					InsertQuery insertQuery = new InsertQuery(GetConnectionStringName());
					insertQuery.Columns = insertColumns;
					insertQuery.Values = insertValues;
					insertQuery.PrimaryTableName = "TenantDetailsTenantType";

					DbParameter param = null;
					//Add Parameters
					param = insertQuery.CreateParameter();
					param.ParameterName = "@TenantType_ID";
					param.Value = tenantType;
					insertQuery.AddParameter(param);

					param = insertQuery.CreateParameter();
					param.ParameterName = "@Tenant_Code";
					param.Value = tenantCode;
					insertQuery.AddParameter(param);

					param = insertQuery.CreateParameter();
					param.ParameterName = "@Priority";
					// Every new mapping gets priority 1.
					param.Value = 1;
					insertQuery.AddParameter(param);

					param = insertQuery.CreateParameter();
					param.ParameterName = "@CreatedBy";
					param.Value = UserIdentity.UserId;
					insertQuery.AddParameter(param);

					param = insertQuery.CreateParameter();
					param.ParameterName = "@CreatedOn";
					// Unlike the date-only audit stamps written by the settings classes, this
					// keeps the full local time.
					param.Value = DateTime.Now;
					insertQuery.AddParameter(param);

					// The write runs outside tenant context under elevated privilege; the
					// elevation is cleared whether or not the call returns.
					Context.ElevatePrivilege();
					try
					{
						oDAL.ExecuteNonQueryWithOutTenantContext(insertQuery);
					}
					finally
					{
						Context.ClearPrivilegeElevation();
					}
				}
			}

			// Leftover mappings are deleted one statement at a time. An empty tenantTypes array
			// leaves every existing mapping here, so all of them are deleted.
			if (existingTenantTypes.Count > 0)
			{
				StringBuilder deleteOrgTenant = new StringBuilder();
				deleteOrgTenant.Append("DELETE FROM TenantDetailsTenantType ");
				foreach (KeyValuePair<string, TenantType> tenantType in existingTenantTypes)
				{
					// Each DeleteQuery shares the DELETE text but gets its own condition on both
					// tenant code and type id, so only that one pairing is removed.
					DeleteQuery deleteQry = new DeleteQuery(GetConnectionStringName());
					deleteQry.Query = deleteOrgTenant;
					deleteQry.Condition = new StringBuilder(@" TenantDetailsTenantType_Tenant_Code=@TenantCode 
                                        AND  TenantDetailsTenantType_TenantType_ID=@TenantTypeID ");
					DbParameter param = deleteQry.CreateParameter();
					param.ParameterName = "@TenantCode";
					param.Value = tenantCode;
					deleteQry.AddParameter(param);

					param = deleteQry.CreateParameter();
					param.ParameterName = "@TenantTypeID";
					param.Value = tenantType.Value.ID;
					deleteQry.AddParameter(param);
					Context.ElevatePrivilege();
					try
					{
						oDAL.ExecuteNonQueryWithOutTenantContext(deleteQry);
					}
					finally
					{
						Context.ClearPrivilegeElevation();
					}
				}
			}
		}

		/// <summary>
		/// Deletes the tenanttypes for the given tenant
		/// </summary>
		/// <param name="tenantCode">tenant code</param>
		public void DeleteTenantTypes(string tenantCode)
		{
			// Hard-deletes every mapping for the tenant, whatever its status.
			DBAccess oDAL = new DBAccess(GetConnectionStringName());
			StringBuilder query = new StringBuilder();
			query.Append("DELETE FROM TenantDetailsTenantType ");

			DeleteQuery deleteQry = new DeleteQuery(GetConnectionStringName());
			deleteQry.Query = query;
			deleteQry.Condition = new StringBuilder(" TenantDetailsTenantType_Tenant_Code=@TenantCode ");
			DbParameter param = deleteQry.CreateParameter();
			param.ParameterName = "@TenantCode";
			param.Value = tenantCode;
			deleteQry.AddParameter(param);

			Context.ElevatePrivilege();
			try
			{
				oDAL.ExecuteNonQueryWithOutTenantContext(deleteQry);
			}
			finally
			{
				Context.ClearPrivilegeElevation();
			}
		}

		/// <summary>
		/// Soft delete the tenanttypes for the given tenant
		/// </summary>
		/// <param name="tenantCode">tenant code</param>
		public void SoftDeleteTenantTypes(string tenantCode)
		{
			DBAccess oDAL = new DBAccess(GetConnectionStringName());
			StringBuilder query = new StringBuilder();
			// Marks every mapping of the tenant with status 0 and keeps the rows. The SQL in
			// GetTenantTypes does not test the mapping status, so these mappings are still
			// returned there.
			query.Append("UPDATE TenantDetailsTenantType SET TenantDetailsTenantType_Status=0");

			// A DeleteQuery carries this UPDATE text, and its Condition limits the rows to the
			// given tenant code.
			DeleteQuery deleteQry = new DeleteQuery(GetConnectionStringName());
			deleteQry.Query = query;
			deleteQry.Condition = new StringBuilder(" TenantDetailsTenantType_Tenant_Code=@TenantCode");
			DbParameter param = deleteQry.CreateParameter();
			param.ParameterName = "@TenantCode";
			param.Value = tenantCode;
			deleteQry.AddParameter(param);

			Context.ElevatePrivilege();
			try
			{
				oDAL.ExecuteNonQueryWithOutTenantContext(deleteQry);
			}
			finally
			{
				Context.ClearPrivilegeElevation();
			}
		}
		#region EntityDAL members

		/// <summary>
		/// Do Search
		/// </summary>
		/// <param name="dataSearchRequest">Search request</param>
		/// <returns>Tenant type ids with their tenant types</returns>
		protected override Dictionary<string, TenantType> DoSearch(DataSearchRequest dataSearchRequest)
		{
			StringBuilder query = new StringBuilder();

			// Only TenantTypes columns are selected, so DISTINCT turns the several rows one type
			// gets from several mappings into one. That keeps the later Add, keyed by type id,
			// from meeting the same id twice.
			query.Append(@"SELECT DISTINCT [TenantType_ID],[TenantType_Name],[TenantType_AccessLevel],
                                    [TenantType_CreatedBy],[TenantType_CreatedOn],[TenantType_UpdatedBy],
                                    [TenantType_UpdatedOn],[TenantType_Status]
                                        FROM [TenantTypes] AS tt 
                                        LEFT JOIN TenantDetailsTenantType td
                                        ON  td.TenantDetailsTenantType_TenantType_ID = tt.TenantType_ID ");
			// The FetchQuery takes its data scope settings from the request and uses the SELECT
			// text above.
			FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName(), dataSearchRequest.DataScope, dataSearchRequest.EntityBasedDataScope) { SelectCondition = query };
			var tenantTypes = new Dictionary<string, TenantType>();

			// The explicit cast throws on a search condition of any other type; a null condition
			// passes, and no filter is added.
			TenantTypeSearchCondition searchCondition = (TenantTypeSearchCondition)dataSearchRequest.SearchCondition;
			DbParameter param = null;
			if (searchCondition != null)
			{
				query = new StringBuilder();
				// An empty or null TenantId adds no tenant filter.
				if (!String.IsNullOrEmpty(searchCondition.TenantId))
				{
					query.Append("  td.TenantDetailsTenantType_Tenant_Code=@Tenant_Code ");
					param = fetchQuery.CreateParameter();
					param.DbType = DbType.String;
					param.ParameterName = "@Tenant_Code";
					param.Value = searchCondition.TenantId;
					fetchQuery.AddParameter(param);
				}

				// FilterCondition is assigned only when a clause was actually written.
				if (query.Length > 0)
				{
					fetchQuery.FilterCondition = query;
				}
			}

			DBAccess oDAL = new DBAccess(GetConnectionStringName());
			// Elevation covers only opening the reader. It is cleared before any row is read.
			Context.ElevatePrivilege();
			IDataReader reader;
			try
			{
				reader = oDAL.ExecuteReaderWithoutTenantContext(fetchQuery);
			}
			finally
			{
				Context.ClearPrivilegeElevation();
			}
			using (IDataReader rdr = reader)
			{
				while (rdr.Read())
				{
					// Positional reads depend on the SELECT column order. GetInt16 expects a
					// smallint column, and the typed getters fail on DBNull; UpdatedOn is read by
					// name through the ToDateTime helper instead.
					TenantType tenantType = new TenantType()
					{
						ID = rdr[0].ToString(),
						Name = rdr[1].ToString(),
						AccessLevel = rdr.GetInt16(2),
						CreatedBy = rdr[3].ToString(),
						CreatedOn = rdr.GetDateTime(4),
						UpdatedBy = rdr[5].ToString(),
						UpdatedOn = rdr.ToDateTime("TenantType_UpdatedOn"),
						Status = rdr.GetBoolean(7)
					};
					tenantTypes.Add(rdr[0].ToString(), tenantType);
				}
			}
			return tenantTypes;
		}


		/// <summary>
		/// Do Create
		/// </summary>
		/// <param name="dataCreateRequest">Create request</param>
		/// <returns>Empty string</returns>
		protected override string DoCreate(DataCreateRequest dataCreateRequest)
		{
			// No row is written; callers receive an empty string.
			return string.Empty;
		}

		/// <summary>
		/// Hard Delete
		/// </summary>
		/// <param name="dataDeleteRequest">Delete request</param>
		protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
		{
			// Same hard delete as DeleteTenantTypes, taking the tenant code from the request's
			// Identifier.
			DBAccess oDAL = new DBAccess(GetConnectionStringName());
			StringBuilder query = new StringBuilder();
			query.Append("DELETE FROM TenantDetailsTenantType ");

			DeleteQuery deleteQry = new DeleteQuery(GetConnectionStringName());
			deleteQry.Query = query;
			deleteQry.Condition = new StringBuilder(" TenantDetailsTenantType_Tenant_Code=@TenantCode");
			DbParameter param = deleteQry.CreateParameter();
			param.ParameterName = "@TenantCode";
			param.Value = dataDeleteRequest.Identifier;
			deleteQry.AddParameter(param);

			Context.ElevatePrivilege();
			try
			{
				oDAL.ExecuteNonQueryWithOutTenantContext(deleteQry);
			}
			finally
			{
				Context.ClearPrivilegeElevation();
			}
		}

		/// <summary>
		/// Not used
		/// </summary>
		/// <param name="dataFetchRequest">Fetch request</param>
		/// <returns>null</returns>
		protected override TenantType DoFetch(DataFetchRequest dataFetchRequest)
		{
			// Always returns null without querying.
			return null;
		}

		/// <summary>
		/// Deletes the tenant type mappings of a tenant by making the status as zero
		/// </summary>
		/// <param name="dataDeleteRequest">Delete request</param>
		protected override void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
		{
			DBAccess oDAL = new DBAccess(GetConnectionStringName());
			StringBuilder query = new StringBuilder();
			// Same status-zero update as SoftDeleteTenantTypes, with the tenant code taken from
			// the request's Identifier.
			query.Append("UPDATE TenantDetailsTenantType SET TenantDetailsTenantType_Status=0 ");

			DeleteQuery deleteQry = new DeleteQuery(GetConnectionStringName());
			deleteQry.Query = query;
			deleteQry.Condition = new StringBuilder(" TenantDetailsTenantType_Tenant_Code=@TenantCode");
			DbParameter param = deleteQry.CreateParameter();
			param.ParameterName = "@TenantCode";
			param.Value = dataDeleteRequest.Identifier;
			deleteQry.AddParameter(param);

			Context.ElevatePrivilege();
			try
			{
				oDAL.ExecuteNonQueryWithOutTenantContext(deleteQry);
			}
			finally
			{
				Context.ClearPrivilegeElevation();
			}
		}

		/// <summary>
		/// Not used
		/// </summary>
		/// <param name="dataUpdateRequest">Update request</param>
		protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
		{

		}
		#endregion
	}

}
