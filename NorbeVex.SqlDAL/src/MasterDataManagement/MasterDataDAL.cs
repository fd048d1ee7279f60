//Namespaces

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using NorbeVex.DAL;
using NorbeVex.Library.Configuration;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model;
using NorbeVex.Model.MasterDataManagement;
using System.Data.Common;
using System.Text;
using System.Transactions;
using NorbeVex.Library;

namespace NorbeVex.SqlDAL.MasterDataManagement
{
	/// <summary>
	/// This class is used to perform data operations on MasterDataEntity
	/// </summary>
	public class MasterDataDAL<T> : NorbeVex.DAL.EntityDAL<T>, NorbeVex.DAL.MasterDataManagement.IMasterDataDAL<T> where T : MasterDataEntity
	{
		#region Field

		/// <summary>
		/// MasterDataEntity Name property
		/// </summary>
        public string MasterDataName
        {
			get{return masterDataName;}
			set { masterDataName = value; }
		}

		/// <summary>
		/// Name of the configured master data this instance serves. Initialize uses it to find the
		/// configuration element. DoCreate, DoUpdate and DoDelete overwrite it from the incoming
		/// entity before they initialize. ReadMasterDataEntityFromReader copies it onto every
		/// entity it builds.
		/// </summary>
		string masterDataName = null;
		/// <summary>
		/// Table that every query targets. An empty value means Initialize has not run yet. Each Do
		/// method calls Initialize only in that case, so configuration and column metadata are
		/// loaded once per instance and reused afterwards, even if a later entity carries a
		/// different MasterDataName.
		/// </summary>
		string tableName = null;
		/// <summary>
		/// Primary key column. It comes from the audit configuration, or, when that gives none,
		/// from the first column the schema marks as a key in GetColumnMetaData.
		/// </summary>
		string primaryKey = null;
		string entityIdentifier = null;
		/// <summary>
		/// Tenant and status column names are set only when the configuration element has
		/// AuditInformation; otherwise they stay null, and the branches guarded by
		/// string.IsNullOrEmpty on them are skipped.
		/// </summary>
		string tenantColumnName = null;
		string statusColumnName = null;
		/// <summary>
		/// Optional named connection from configuration. GetConnectionStringName falls back to the
		/// application connection when it is empty, and GetChildData and GetChildRelationRowCount
		/// swap it temporarily.
		/// </summary>
		string connectionStringName = null;
		/// <summary>
		/// Maps column name to ColumnMetadata read from the schema of tableName. Only properties
		/// whose key appears here are written on insert or update, and
		/// ReadMasterDataEntityFromReader reads exactly these columns back.
		/// </summary>
		Dictionary<string, ColumnMetadata> columnMetaData = null;
		/// <summary>
		/// Static, so it is read from the masterDataConfiguration section once per closed generic
		/// type and shared by all instances of that type; GetChildElement also scans it.
		/// </summary>
		private static MasterDataConfiguration masterDataConfiguration = (MasterDataConfiguration)ConfigurationManager.GetSection("masterDataConfiguration");
		/// <summary>
		/// Members of this role also match rows whose tenant column is null, in DoFetch, DoSearch
		/// and GetChildData.
		/// </summary>
		const string PRODUCTROLEID = "GR$Product_Admin";
		/// <summary>
		/// Audit column names from configuration. On insert, addedOn receives DateTime.Now and
		/// addedBy receives UserIdentity.UserId; on update, updatedOn and updatedBy receive the
		/// same kind of values.
		/// </summary>
		private string addedOn;
		private string addedBy;
		private string updatedOn;
		private string updatedBy;

		/// <summary>
		/// Copies the configuration for masterDataName into the fields, then loads column metadata.
		/// The order matters: tableName and connectionStringName must be set before
		/// GetColumnMetaData builds its query and connection, and a configured primaryKey must be
		/// in place first so the schema fills it only when configuration left it empty.
		/// </summary>
		private void Initialize()
		{
			MasterDataElement masterDataElement = masterDataConfiguration.MasterData.Get(masterDataName);
			if (masterDataElement != null)
			{
				if (masterDataElement.AuditInformation != null)
				{
					tenantColumnName = masterDataElement.AuditInformation.TenantColumn;
					statusColumnName = masterDataElement.AuditInformation.StatusColumn;
					primaryKey = masterDataElement.AuditInformation.PrimaryColumn;
					addedOn = masterDataElement.AuditInformation.AddedOn;
					addedBy = masterDataElement.AuditInformation.AddedBy;
					updatedOn = masterDataElement.AuditInformation.UpdatedOn;
					updatedBy = masterDataElement.AuditInformation.UpdatedBy;
				}
				tableName = masterDataElement.TableNameProperty;
				entityIdentifier = masterDataElement.EntityName;
				connectionStringName = masterDataElement.ConnectionstringNameProperty;
			}
			columnMetaData = GetColumnMetaData();
		}

		/// <summary>
		/// Runs a "top 1" select only to obtain the schema table; no row values are used. Each
		/// schema row yields one ColumnMetadata. For example, a table with Id (key), Name and
		/// TenantId gives three entries, and primaryKey becomes "Id" if it was not configured.
		/// </summary>
		private Dictionary<string, ColumnMetadata> GetColumnMetaData()
		{
			Dictionary<string, ColumnMetadata> columnMetaData = new Dictionary<string, ColumnMetadata>();

			Database dataBase;
			DbCommand dbCommand = null;
			StringBuilder query;
			IDataReader dbDataReader = null;
			try
			{
				dataBase = CelloDbFactory.CreateDataBase(GetConnectionStringName());
				query = new StringBuilder();
                query.Append("Select top 1 * from " + tableName);
				dbCommand = dataBase.DbProviderFactory.CreateCommand();

				dbCommand.CommandText = query.ToString();
				dbCommand.CommandType = CommandType.Text;
				dbCommand.Connection = dataBase.CreateConnection();
				dbCommand.Connection.Open();
				// CommandBehavior.KeyInfo asks the provider to include key and identity
				// information in the schema, which the isKey and isIdentity reads below rely on.
				dbDataReader = dbCommand.ExecuteReader(CommandBehavior.KeyInfo);
				DataRowCollection tableSchemaCollection = dbDataReader.GetSchemaTable().Rows;
				for (int index = 0; index < tableSchemaCollection.Count; index++)
				{
					DataRow tableSchemaRow = tableSchemaCollection[index];
					string columnName = tableSchemaRow["ColumnName"].ToString();
					bool isKey = Convert.ToBoolean(tableSchemaRow["isKey"]);
					DbType dbType = DbHelper.GetDBType((Type)tableSchemaRow["DataType"]);

					// Only the first key column fills primaryKey; any further key columns of a
					// composite key are recorded with IsKey set but are not used as the key.
					if (isKey && string.IsNullOrEmpty(primaryKey))
					{
						primaryKey = columnName;
					}

					bool isIdentity = Convert.ToBoolean(tableSchemaRow["isIdentity"]);
					bool allowDBNull = Convert.ToBoolean(tableSchemaRow["AllowDBNull"]);
					ColumnMetadata currColumnMetaData = new ColumnMetadata();
					currColumnMetaData.Name = columnName;
					currColumnMetaData.IsKey = isKey;
					currColumnMetaData.Type = dbType;
					currColumnMetaData.IsIdentity = isIdentity;
					currColumnMetaData.AllowDBNull = allowDBNull;

					// Dictionary.Add throws if the schema reports the same column name twice.
					columnMetaData.Add(columnName, currColumnMetaData);
				}
				return columnMetaData;
			}
			finally
			{
				// Closing the reader and then the connection in finally releases both whether the
				// schema read succeeded or threw.
				if (dbDataReader != null)
				{
					dbDataReader.Close();

				}
				if (dbCommand != null)
				{
					dbCommand.Connection.Close();

				}
			}
		}
		private static void AddColumn(string columnName, InsertQuery insertQuery, StringBuilder columns, StringBuilder values, ColumnMetadata currColumnMetaData, object value)
		{
			columns.Append(columnName + ",");
			values.Append("@" + columnName + ",");
			DbParameter parameter = insertQuery.CreateParameter();
			parameter.ParameterName = "@" + columnName;
			parameter.SourceColumn = columnName;
			parameter.Value = value;
			insertQuery.AddParameter(parameter);
		}
		private static void AddColumn(string columnName, UpdateQuery updateQuery, StringBuilder columns, ColumnMetadata currColumnMetaData, object value)
		{
			columns.Append(columnName + "=@" + columnName + ",");
			DbParameter parameter = updateQuery.CreateParameter();
			parameter.ParameterName = "@" + columnName;
			parameter.SourceColumn = columnName;
			parameter.Value = value;
			updateQuery.AddParameter(parameter);

		}

		/// <summary>
		/// Resolves the connection name through DbMetaData: the configured named connection when
		/// one is set, otherwise the application connection.
		/// </summary>
		private string GetConnectionStringName()
		{
			if (!string.IsNullOrEmpty(connectionStringName))
			{
				return DbMetaData.GetConnectionString(connectionStringName).Name;

			}
			return DbMetaData.GetApplicationConnectionString().Name;


		}
		#endregion

		/// <summary>
		/// Creates masterDataEntity for the given MasterData instance
		/// </summary>
		/// <param name="dataCreateRequest">create request holding the MasterDataEntity instance to create</param>
		/// <returns>Returns Identifier of created MasterDataEntity</returns>
		protected override string DoCreate(NorbeVex.DAL.DataCreateRequest dataCreateRequest)
		{
			InsertQuery insertQuery = null;
			DbParameter parameter;
			ColumnMetadata currColumnMetaData = null;

			if (dataCreateRequest == null)
			{
				throw new ArgumentException("createRequest is null", "createRequest");
			}
			// The request entity must be a GenericMasterData; any other type throws
			// InvalidCastException here.
			GenericMasterData masterDataEntity = (GenericMasterData)dataCreateRequest.Entity;
			if (masterDataEntity == null || masterDataEntity.Properties == null)
			{
				throw new ArgumentException("masterDataEntity is null", "masterDataEntity");
			}

			// The name must be set before Initialize so the matching configuration element is
			// chosen.
			this.masterDataName = masterDataEntity.MasterDataName;
			if (string.IsNullOrEmpty(tableName))
			{
				Initialize();
			}
			// When no identifier is given, the primary key property is used, otherwise a new GUID
			// string. For example, Properties {"Id": 42} gives Identifier "42".
			if (string.IsNullOrEmpty(masterDataEntity.Identifier))
			{
				masterDataEntity.Identifier = masterDataEntity.Properties.ContainsKey(primaryKey) ? masterDataEntity.Properties[primaryKey].ToString() : Guid.NewGuid().ToString();
			}
			if (string.IsNullOrEmpty(masterDataEntity.TenantId) && masterDataEntity.Properties.ContainsKey(tenantColumnName))
			{
				masterDataEntity.TenantId = masterDataEntity.Properties[tenantColumnName].ToString();
			}
			// A status property overrides the entity's Status. Convert.ToBoolean accepts bool,
			// "True"/"False" and numbers, where any nonzero number gives true.
			if (masterDataEntity.Properties.ContainsKey(statusColumnName))
			{
				masterDataEntity.Status = Convert.ToBoolean(masterDataEntity.Properties[statusColumnName]);
			}
			StringBuilder columns = new StringBuilder();
			StringBuilder values = new StringBuilder();
			object value = null;
			// Columns are added in a fixed order: tenant, status, primary key, addedOn, addedBy,
			// then the remaining properties. The loop below excludes those names, so none of them
			// appears twice.
			insertQuery = new InsertQuery(GetConnectionStringName());
			if (columnMetaData != null && !string.IsNullOrEmpty(tenantColumnName) && columnMetaData.ContainsKey(tenantColumnName))
			{
				currColumnMetaData = columnMetaData[tenantColumnName];
				// A nullable tenant column gets DBNull for an empty tenant id; otherwise the
				// tenant id is passed as it is.
				if (currColumnMetaData.AllowDBNull && string.IsNullOrEmpty(Convert.ToString(masterDataEntity.TenantId)))
				{
					value = DBNull.Value;
				}
				else
				{
					value = masterDataEntity.TenantId;
				}
				AddColumn(tenantColumnName, insertQuery, columns, values, currColumnMetaData, value);
			}
			if (columnMetaData != null && !string.IsNullOrEmpty(statusColumnName) && columnMetaData.ContainsKey(statusColumnName))
			{
				currColumnMetaData = columnMetaData[statusColumnName];
				value = masterDataEntity.Status;
				AddColumn(statusColumnName, insertQuery, columns, values, currColumnMetaData, value);
			}
			if (columnMetaData != null && !string.IsNullOrEmpty(primaryKey) && columnMetaData.ContainsKey(primaryKey))
			{
				currColumnMetaData = columnMetaData[primaryKey];
				value = masterDataEntity.Identifier;
				AddColumn(primaryKey, insertQuery, columns, values, currColumnMetaData, value);
			}
			if (columnMetaData != null && columnMetaData.ContainsKey(addedOn))
			{
				currColumnMetaData = columnMetaData[addedOn];
				value = DateTime.Now;
				AddColumn(addedOn, insertQuery, columns, values, currColumnMetaData, value);
			}
			if (columnMetaData != null && columnMetaData.ContainsKey(addedBy))
			{
				currColumnMetaData = columnMetaData[addedBy];
				value = UserIdentity.UserId;
				AddColumn(addedBy, insertQuery, columns, values, currColumnMetaData, value);
			}
			foreach (KeyValuePair<string, object> property in masterDataEntity.Properties)
			{
				// Primary, tenant, status and added-on/by columns are skipped here because they were
				// already handled above; a repeated name would give a duplicate column and parameter in the
				// insert. Properties with no matching table column are dropped silently.
				if (!property.Key.Equals(primaryKey) && !property.Key.Equals(tenantColumnName) && !property.Key.Equals(statusColumnName) && !property.Key.Equals(addedOn) && !property.Key.Equals(addedBy) && columnMetaData != null && columnMetaData.ContainsKey(property.Key))
				{
					currColumnMetaData = columnMetaData[property.Key];
					columns.Append(property.Key + ",");
					values.Append("@" + property.Key + ",");
					parameter = insertQuery.CreateParameter();
					parameter.ParameterName = "@" + property.Key;
					parameter.SourceColumn = property.Key;
					// In nullable columns, null or any value whose string form is empty is stored
					// as DBNull; non-nullable columns receive the raw value.
					if (currColumnMetaData.AllowDBNull && string.IsNullOrEmpty(Convert.ToString(property.Value)))
					{
						parameter.Value = DBNull.Value;
					}
					else
					{
						parameter.Value = property.Value;
					}
					insertQuery.AddParameter(parameter);
				}
			}
			// Drops the trailing comma. For example, "TenantId,Status,Id," becomes
			// "TenantId,Status,Id".
			if (!string.IsNullOrEmpty(columns.ToString()))
			{
				columns.Remove(columns.Length - 1, 1);
			}
			if (!string.IsNullOrEmpty(values.ToString()))
			{
				values.Remove(values.Length - 1, 1);
			}
			// Both lists are wrapped in parentheses; InsertQuery combines them with
			// PrimaryTableName to form the statement.
			insertQuery.Columns = new StringBuilder(string.Format(" ({0}) ", columns.ToString()));
			insertQuery.Values = new StringBuilder(string.Format(" ({0}) ", values.ToString()));
			insertQuery.PrimaryTableName = tableName;
			DBAccess dataAccess = new DBAccess(this.GetConnectionStringName());
			Context.ElevatePrivilege();
			// A result below one row counts as failure; elevation is cleared in every case so
			// the context is not left elevated.
			try
			{
				if (dataAccess.ExecuteNonQueryWithOutTenantContext(insertQuery) < 1)
				{
					throw new Exception("MasterData is not inserted");
				}
			}
			finally
			{
				Context.ClearPrivilegeElevation();
			}
			// Returns the identifier, which may be the GUID generated above.
			return masterDataEntity.Identifier;

		}
		/// <summary>
		/// Fetches the MasterDataEntity with specified MasterDataEntity identification number.
		/// </summary>
		/// <param name="dataFetchRequest">DataFetchRequest instance( contains Identifier and MasterDataEntity Name in MasterData instance. )</param>
		/// <returns>Returns the MasterDataEntity if found in the data store otherwise returns null</returns>
		protected override T DoFetch(NorbeVex.DAL.DataFetchRequest dataFetchRequest)
		{
			IDataReader dbDataReader = null;
			FetchQuery query = null;
			T masterDataEntity = null;
			if (dataFetchRequest == null)
			{
				throw new ArgumentException("DataFetchRequest is null", "dataFetchRequest");
			}
			try
			{
				// DoFetch does not set masterDataName itself, so Initialize uses whatever name the
				// instance already holds, from MasterDataName or an earlier call.
				if (string.IsNullOrEmpty(tableName))
				{
					Initialize();
				}
				StringBuilder filter = new StringBuilder();
				// The select part and the filter are kept separately; FetchQuery joins them. The
				// filter builder is replaced so the select text is not appended to.
				filter.Append(string.Format("Select * from {0}", tableName));
				query = new FetchQuery(GetConnectionStringName());
				query.SelectCondition = filter;
				filter = new StringBuilder();
				DbParameter parameter;
				if (columnMetaData != null && !string.IsNullOrEmpty(tenantColumnName) && columnMetaData.ContainsKey(tenantColumnName))
				{	
					// Role members see their tenant's rows plus rows with a null tenant; other
					// users see only their tenant's rows.
					if (UserIdentity.IsInRole(PRODUCTROLEID))
					{
						filter.Append("(" + tenantColumnName + "=@" + tenantColumnName + " or " + tenantColumnName + " Is Null)");

					}
					else
					{
						filter.Append(tenantColumnName + "=@" + tenantColumnName);

					}
					parameter = query.CreateParameter();
					ColumnMetadata currColumnMetaData = columnMetaData[tenantColumnName];
					parameter.ParameterName = "@" + tenantColumnName;
					parameter.SourceColumn = tenantColumnName;
					// The tenant value comes from the request's OperationalTenantId, not from the
					// entity.
					parameter.Value = dataFetchRequest.OperationalTenantId;
					query.AddParameter(parameter);
					
				}
				// The key condition is joined with "and" when a tenant condition exists. For an
				// ordinary user with TenantId and Id this gives "TenantId=@TenantId and Id=@Id".
				if (columnMetaData != null && !string.IsNullOrEmpty(primaryKey) && columnMetaData.ContainsKey(primaryKey))
				{					
					if (string.IsNullOrEmpty(filter.ToString()))
					{
						filter.Append(primaryKey + "=@" + primaryKey);
					}
					else
					{
						filter.Append(" and " + primaryKey + "=@" + primaryKey);
					}
					parameter = query.CreateParameter();
					ColumnMetadata currColumnMetaData = columnMetaData[primaryKey];
					parameter.ParameterName = "@" + primaryKey;
					parameter.SourceColumn = primaryKey;
					parameter.Value = dataFetchRequest.Identifier;
					query.AddParameter(parameter);
					
				}
				// The filter is attached only when it is non-empty; without one the select has no
				// condition.
				if (!string.IsNullOrEmpty(filter.ToString()))
				{
					query.FilterCondition = filter;
				}
				DBAccess dataAccess = new DBAccess(GetConnectionStringName());
				// Elevation covers only the execute call and is cleared before rows are read.
				Context.ElevatePrivilege();
				try
				{
					dbDataReader = dataAccess.ExecuteReaderWithoutTenantContext(query);
				}
				finally
				{
					Context.ClearPrivilegeElevation();
				}
				// Only the first row is read; the method returns null when no row matches.
				if (dbDataReader.Read())
				{
					masterDataEntity = ReadMasterDataEntityFromReader(dbDataReader);
				}
				return masterDataEntity;
			}
			finally
			{
				if (dbDataReader != null)
				{
					dbDataReader.Close();

				}
			}
		}


		/// <summary>
		/// Searches the MasterDataEntity based on the properties and its values in searchCondition
		/// </summary>
		/// <param name="dataSearchRequest">searchCondition contains list of properties and value</param>
		/// <returns>Returns List of MasterDataEntity if matches found in the data store otherwise returns null</returns>
		protected override Dictionary<string, T> DoSearch(NorbeVex.DAL.DataSearchRequest dataSearchRequest)
		{
			IDataReader dbDataReader = null;
			FetchQuery query = null;
			T masterDataEntity = null;
			Dictionary<string, T> eMasterDataCollection = null;
			if (dataSearchRequest == null)
			{
				throw new ArgumentException("DataSearchRequest is null", "dataSearchRequest");
			}
			try
			{
				if (string.IsNullOrEmpty(tableName))
				{
					Initialize();
				}
				StringBuilder filter = new StringBuilder();
				filter.Append(string.Format("Select * from {0}", tableName));
				// Unlike DoFetch, the search query carries the request's DataScope and
				// EntityBasedDataScope.
				query = new FetchQuery(GetConnectionStringName(), dataSearchRequest.DataScope, dataSearchRequest.EntityBasedDataScope);
				query.SelectCondition = filter;
				filter = new StringBuilder();
				DbParameter parameter;				
				if (columnMetaData != null && !string.IsNullOrEmpty(tenantColumnName) && columnMetaData.ContainsKey(tenantColumnName))
				{					
					if (UserIdentity.IsInRole(PRODUCTROLEID))
					{
						filter.Append("(" + tenantColumnName + "=@" + tenantColumnName + " or " + tenantColumnName + " Is Null)");

					}
					else
					{
						filter.Append(tenantColumnName + "=@" + tenantColumnName);

					}
					parameter = query.CreateParameter();
					ColumnMetadata currColumnMetaData = columnMetaData[tenantColumnName];
					parameter.ParameterName = "@" + tenantColumnName;
					parameter.SourceColumn = tenantColumnName;
					// SearchCondition must be a MasterDataSearchCondition; any other type throws
					// InvalidCastException.
					parameter.Value = ((MasterDataSearchCondition)dataSearchRequest.SearchCondition).TenantId;
					query.AddParameter(parameter);
				
				}
				// The status filter, when present, is joined to the tenant filter with "and". For
				// example, "TenantId=@TenantId and Status=@Status".
				if (columnMetaData != null && !string.IsNullOrEmpty(statusColumnName) && columnMetaData.ContainsKey(statusColumnName))
				{
					
					if (string.IsNullOrEmpty(filter.ToString()))
					{
						filter.Append(statusColumnName + "=@" + statusColumnName);
					}
					else
					{
						filter.Append(" and " + statusColumnName + "=@" + statusColumnName);
					}
					parameter = query.CreateParameter();
					ColumnMetadata currColumnMetaData = columnMetaData[statusColumnName];
					parameter.ParameterName = "@" + statusColumnName;
					parameter.SourceColumn = statusColumnName;
					parameter.DbType = currColumnMetaData.Type;
					parameter.Value = ((MasterDataSearchCondition)dataSearchRequest.SearchCondition).Status;
					query.AddParameter(parameter);
				
				}
				if (!string.IsNullOrEmpty(filter.ToString()))
				{
					query.FilterCondition = filter;
				}
				DBAccess dataAccess = new DBAccess(GetConnectionStringName());
				Context.ElevatePrivilege();
				try
				{
					dbDataReader = dataAccess.ExecuteReaderWithoutTenantContext(query);
				}
				finally
				{
					Context.ClearPrivilegeElevation();
				}
                // Results are keyed by Identifier. Add throws ArgumentException if two rows give
                // the same identifier, and no matching rows yield an empty dictionary.
                eMasterDataCollection = new Dictionary<string, T>();
				while (dbDataReader.Read())
				{
					masterDataEntity = ReadMasterDataEntityFromReader(dbDataReader);
					eMasterDataCollection.Add(masterDataEntity.Identifier, masterDataEntity);
				}
				return eMasterDataCollection;
			}
			finally
			{
				if (dbDataReader != null)
				{
					dbDataReader.Close();

				}
			}
		}

		#region Updation

		/// <summary>
		/// Updates the MasterDataEntity based on the identifier and all other properties of MasterDataEntity
		/// </summary>
		/// <param name="dataUpdateRequest">dataUpdateRequest is MasterDataEntity instance to update"</param>
		protected override void DoUpdate(NorbeVex.DAL.DataUpdateRequest dataUpdateRequest)
		{
			if (dataUpdateRequest == null)
			{
				throw new ArgumentException("dataUpdateRequest is null", "dataUpdateRequest");
			}
			GenericMasterData masterDataEntity = (GenericMasterData)dataUpdateRequest.Entity;
			if (masterDataEntity == null || masterDataEntity.Properties == null)
			{
				throw new ArgumentException("masterDataEntity is null", "masterDataEntity");
			}
			// An identifier must come from the entity or from the request; without one the update
			// is rejected before any configuration is loaded.
			if (string.IsNullOrEmpty(masterDataEntity.Identifier) && string.IsNullOrEmpty(dataUpdateRequest.Identifier))
			{
				throw new ArgumentException("Identifier is null", "Identifier");
			}
			this.masterDataName = masterDataEntity.MasterDataName;
			if (string.IsNullOrEmpty(tableName))
			{
				Initialize();
			}
			if (string.IsNullOrEmpty(masterDataEntity.Identifier) && string.IsNullOrEmpty(dataUpdateRequest.Identifier))
			{
				if (masterDataEntity.Properties.ContainsKey(primaryKey))
				{
					masterDataEntity.Identifier = masterDataEntity.Properties[primaryKey].ToString();
				}
				else
				{
					throw new ArgumentException("Identity column is null", "Identity");
				}
			}
			UpdateQuery query = null;
			DbParameter parameter;
			ColumnMetadata currColumnMetaData = null;
			StringBuilder condition = new StringBuilder();			
			query = new UpdateQuery(GetConnectionStringName());
			// The where clause matches the primary key only. If the key column is missing from the
			// metadata, the condition stays empty and the check below throws.
			if (columnMetaData != null && !string.IsNullOrEmpty(primaryKey) && columnMetaData.ContainsKey(primaryKey))
			{
				condition.Append(primaryKey + "=@" + primaryKey);
				parameter = query.CreateParameter();
				currColumnMetaData = columnMetaData[primaryKey];
				parameter.ParameterName = "@" + primaryKey;
				parameter.SourceColumn = primaryKey;
				// The where clause uses the entity's Identifier, or dataUpdateRequest.Identifier
				// when the entity has none.
				parameter.Value = string.IsNullOrEmpty(masterDataEntity.Identifier) ? dataUpdateRequest.Identifier : masterDataEntity.Identifier;
				query.AddParameter(parameter);

			}
			// The set list starts with status, updatedOn, updatedBy and tenant, then the remaining
			// properties.
			object value;
			StringBuilder columns = new StringBuilder();
			if (columnMetaData != null && !string.IsNullOrEmpty(statusColumnName) && columnMetaData.ContainsKey(statusColumnName))
			{
				currColumnMetaData = columnMetaData[statusColumnName];
				value = masterDataEntity.Status;
                AddColumn(statusColumnName, query, columns, currColumnMetaData, value);
			}
			if (columnMetaData != null && columnMetaData.ContainsKey(updatedOn))
			{
				currColumnMetaData = columnMetaData[updatedOn];
				value = DateTime.Now;
                AddColumn(updatedOn, query, columns, currColumnMetaData, value);
			}
			if (columnMetaData != null && columnMetaData.ContainsKey(updatedBy))
			{
				currColumnMetaData = columnMetaData[updatedBy];
				value = UserIdentity.UserId;
                AddColumn(updatedBy, query, columns, currColumnMetaData, value);
			}
			if (columnMetaData != null && columnMetaData.ContainsKey(tenantColumnName))
			{
				currColumnMetaData = columnMetaData[tenantColumnName];
				// Unlike insert, an empty tenant id becomes DBNull here whether or not the column
				// allows nulls.
				if (string.IsNullOrEmpty(masterDataEntity.TenantId))
				{
					value = DBNull.Value;
				}
				else
				{
					value = masterDataEntity.TenantId;
				}
                AddColumn(tenantColumnName, query, columns, currColumnMetaData, value);
			}
			if (string.IsNullOrEmpty(condition.ToString()))
			{
				throw new ArgumentException("Condition parameter is empty", "Condition parameter");
			}
			foreach (KeyValuePair<string, object> property in masterDataEntity.Properties)
			{
				// The addedOn and addedBy columns are not excluded here, so an entity carrying
				// those properties rewrites them.
				if (!property.Key.Equals(primaryKey) && !property.Key.Equals(tenantColumnName) && !property.Key.Equals(statusColumnName) && !property.Key.Equals(updatedOn) && !property.Key.Equals(updatedBy) && columnMetaData != null && columnMetaData.ContainsKey(property.Key))
				{
					currColumnMetaData = columnMetaData[property.Key];
					if (currColumnMetaData.AllowDBNull && string.IsNullOrEmpty(Convert.ToString(property.Value)))
					{
						value = DBNull.Value;
					}
					else
					{
						value = property.Value;
					}
                    AddColumn(property.Key, query, columns, currColumnMetaData, value);
				}
			}
			// An update with no settable columns is rejected.
			if (string.IsNullOrEmpty(columns.ToString()))
			{
				throw new ArgumentException("Condition parameter is empty", "Condition parameter");
			}
			// Drops the trailing comma. For example, "Status=@Status,Name=@Name," gives "Update
			// Customers Set Status=@Status,Name=@Name ".
			columns.Remove(columns.Length - 1, 1);
			StringBuilder queryPart = new StringBuilder(string.Format("Update {0} Set {1} ", tableName , columns.ToString()));
			query.Query = queryPart;
			// The leading space keeps the condition separate from the set list when UpdateQuery
			// joins them.
			query.Condition = new StringBuilder().Append(" " + condition.ToString());
			DBAccess dataAccess = new DBAccess(GetConnectionStringName());
			Context.ElevatePrivilege();
			try
			{
				// Zero affected rows throws, so updating a missing row fails.
				if (dataAccess.ExecuteNonQueryWithOutTenantContext(query) < 1)
				{
					throw new Exception("MasterData is not updated.");
				}
			}
			finally
			{
				Context.ClearPrivilegeElevation();
			}
		}
		#endregion Updation

		/// <summary>
		/// Deletes the MasterDataEntity identified by its primary key.
		/// </summary>
		/// <param name="dataDeleteRequest">delete request holding the MasterDataEntity to delete.</param>
		protected override void DoDelete(NorbeVex.DAL.DataDeleteRequest dataDeleteRequest)
		{
			DeleteQuery query = null;
			GenericMasterData masterDataEntity = null;
			if (dataDeleteRequest == null)
			{
				throw new ArgumentException("dataDeleteRequest is null", "dataDeleteRequest");
			}
			masterDataEntity = (GenericMasterData)dataDeleteRequest.Entity;
			// The identifier can come from the entity or from the request, but the entity itself
			// is still required for MasterDataName.
			if (masterDataEntity == null || (string.IsNullOrEmpty(masterDataEntity.Identifier) && string.IsNullOrEmpty(dataDeleteRequest.Identifier)))
			{
				throw new ArgumentException("Identifier is null", "Identifier");
			}
			masterDataName = masterDataEntity.MasterDataName;
			if (string.IsNullOrEmpty(tableName))
			{
				Initialize();
			}
			DbParameter parameter;
			StringBuilder queryPart = new StringBuilder();
			StringBuilder condition = new StringBuilder();			
			query = new DeleteQuery(GetConnectionStringName());
			// Deletion matches the primary key only; no tenant or status condition is added.
			if (columnMetaData != null && !string.IsNullOrEmpty(primaryKey) && columnMetaData.ContainsKey(primaryKey))
			{
				condition.Append(primaryKey + "=@" + primaryKey);
				parameter = query.CreateParameter();
				ColumnMetadata currColumnMetaData = columnMetaData[primaryKey];
				parameter.ParameterName = "@" + primaryKey;
				parameter.SourceColumn = primaryKey;
				parameter.Value = string.IsNullOrEmpty(masterDataEntity.Identifier) ? dataDeleteRequest.Identifier : masterDataEntity.Identifier;
				query.AddParameter(parameter);

			}
			if (string.IsNullOrEmpty(condition.ToString()))
			{
				throw new ArgumentException("Condition parameter is empty", "Condition parameter");
			}
			queryPart.Append(string.Format("Delete FROM {0} ", tableName));
			query.Query = queryPart;
			query.Condition = new StringBuilder().Append(condition.ToString());
			DBAccess dataAccess = new DBAccess(GetConnectionStringName());
			Context.ElevatePrivilege();
			try
			{
				// Zero affected rows throws, so deleting a row that does not exist fails.
				if (dataAccess.ExecuteNonQueryWithOutTenantContext(query) < 1)
				{
					throw new Exception("Employee basic details is not deleted successfully.");
				}
			}
			finally
			{
				Context.ClearPrivilegeElevation();
			}

		}

		/// <summary>
		/// Reads MasterDataEntity instance from DataReader
		/// </summary>
		/// <param name="dbDataReader">reader positioned on the row to read</param>
		private T ReadMasterDataEntityFromReader(IDataReader dbDataReader)
		{
			// Entities are created through MasterData.Create with entityIdentifier, so MasterData
			// must be set before DoFetch or DoSearch reads rows.
			T masterDataEntity = (masterData as MasterDataEntity).Create(entityIdentifier) as T;
			masterDataEntity.MasterDataName = this.masterDataName;
			if (columnMetaData == null)
			{
				return default(T);
			}
			// Every metadata column is read, including tenant, key and status, which are also
			// copied into the typed properties. DBNull values are stored as null in Properties.
			masterDataEntity.Properties = new Dictionary<string, object>();
			foreach (KeyValuePair<string, ColumnMetadata> column in columnMetaData)
			{
				if (column.Key.Equals(tenantColumnName))
				{
					if (dbDataReader[column.Key] != DBNull.Value)
					{
						masterDataEntity.TenantId = dbDataReader[column.Key].ToString();
					}
				}
				else if (column.Key.Equals(primaryKey))
				{
					// The key is converted with ToString, so a numeric key 42 becomes Identifier
					// "42".
					masterDataEntity.Identifier = dbDataReader[column.Key].ToString();
				}
				else if (column.Key.Equals(statusColumnName) && dbDataReader[column.Key] != DBNull.Value)
				{
					masterDataEntity.Status = Convert.ToBoolean(dbDataReader[column.Key]);
				}
				object value = null;
				if (dbDataReader[column.Key] != DBNull.Value)
				{
					value = dbDataReader[column.Key];
				}
				masterDataEntity.Properties.Add(column.Key, value);
			}
			return masterDataEntity;
		}

	
		/// <summary>
		/// MasterDataEntity property
		/// </summary>
		public T MasterData
		{
			// Template whose Create method ReadMasterDataEntityFromReader uses to build each
			// entity.
			get { return masterData; }
			set{ masterData = value;}
		}
        private T masterData;

		public ChildData GetChildData(MasterDataColumnElement masterDataColumnElement, string tenantId)
		{
			MasterDataElement masterDataElement = GetChildElement(masterDataColumnElement.ParentTable);
			StringBuilder query = new StringBuilder();
			StringBuilder filter = new StringBuilder();
			query.Append("select " + masterDataColumnElement.ParentIdColumnProperty + "," + masterDataColumnElement.ParentValueColumnProperty + " from " + masterDataColumnElement.ParentTable);
			if (!string.IsNullOrEmpty(masterDataColumnElement.ParentTenantColumnProperty) && !string.IsNullOrEmpty(tenantId))
			{
				if (UserIdentity.IsInRole(PRODUCTROLEID))
				{
					// Role members also receive parent rows with a null tenant.
					filter.Append("(" + masterDataColumnElement.ParentTenantColumnProperty + "= @" + masterDataColumnElement.ParentTenantColumnProperty + " Or " + masterDataColumnElement.ParentTenantColumnProperty + " is Null)");

				}
				else
				{
					filter.Append(masterDataColumnElement.ParentTenantColumnProperty + "= @" + masterDataColumnElement.ParentTenantColumnProperty);
				}
			}
			if (!string.IsNullOrEmpty(masterDataColumnElement.ParentStatusColumnProperty))
			{
				if (!string.IsNullOrEmpty(filter.ToString()))
				{
					filter.Append(" and ");
				}
				// The status parameter is bound to true below, so only rows with a true status are
				// listed.
				filter.Append(masterDataColumnElement.ParentStatusColumnProperty + "= @" + masterDataColumnElement.ParentStatusColumnProperty);
			}
			if (!string.IsNullOrEmpty(filter.ToString()))
			{
				query.Append(" Where " + filter.ToString());
			}
			// When the parent table has its own connection string, this instance's connection name
			// is replaced only while the database is created, then restored.
			string previousConnectionStringName = this.connectionStringName;
			// The connection name is restored in finally even if creating the database throws.
			if (masterDataElement != null && !string.IsNullOrEmpty(masterDataElement.ConnectionstringNameProperty))
			{
				this.connectionStringName = masterDataElement.ConnectionstringNameProperty;
			}
			Database dataBase;
			try
			{
				dataBase = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			}
			finally
			{
				this.connectionStringName = previousConnectionStringName;
			}
			DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
			dbCommand.CommandText = query.ToString();
			dbCommand.CommandType = CommandType.Text;
			// Parameters are added under the same conditions that added their placeholders, so
			// each placeholder has a value.
			if (!string.IsNullOrEmpty(masterDataColumnElement.ParentTenantColumnProperty) && !string.IsNullOrEmpty(tenantId))
			{
				DbParameter parameter = dataBase.DbProviderFactory.CreateParameter();
				parameter.ParameterName = "@" + masterDataColumnElement.ParentTenantColumnProperty;
				parameter.Value = tenantId;
				dbCommand.Parameters.Add(parameter);

			}
			if (!string.IsNullOrEmpty(masterDataColumnElement.ParentStatusColumnProperty))
			{
				DbParameter parameter = dataBase.DbProviderFactory.CreateParameter();
				parameter.ParameterName = "@" + masterDataColumnElement.ParentStatusColumnProperty;
				parameter.Value = true;
				dbCommand.Parameters.Add(parameter);

			}
			ChildData childData = new ChildData();
			childData.ChildType = ChildType.DBQuery;
			IDataReader dbDataReader = null;
			try
			{
				dbDataReader = dataBase.ExecuteReader(dbCommand);
				childData.IdValueCollection = new Dictionary<string, string>();
				while (dbDataReader.Read())
				{
					// For repeated ids the first value read is kept and later ones are skipped.
					if (!childData.IdValueCollection.ContainsKey(dbDataReader[masterDataColumnElement.ParentIdColumnProperty].ToString()))
					{
						childData.IdValueCollection.Add(dbDataReader[masterDataColumnElement.ParentIdColumnProperty].ToString(), dbDataReader[masterDataColumnElement.ParentValueColumnProperty].ToString());
					}
				}
			}
			finally
			{
				if (dbDataReader != null)
				{
					dbDataReader.Close();
				}
			}
			return childData;
		}

		/// <summary>
		/// Returns the first configured element whose table name matches exactly, or null for an
		/// empty name or no match.
		/// </summary>
		private static MasterDataElement GetChildElement(string tableName)
		{
			if (string.IsNullOrEmpty(tableName))
			{
				return null;
			}
			foreach (MasterDataElement existingMasterData in masterDataConfiguration.MasterData)
			{
				if (existingMasterData.TableNameProperty == tableName)
				{
					return existingMasterData;
				}
			}
			return null;
		}

		public int GetChildRelationRowCount(ChildRelation childRelation, string tenantId, string referenceId)
		{
			if (childRelation == null)
			{
				throw new ArgumentException("childRelation is null", "childRelation");
			}
			MasterDataElement masterDataElement = GetChildElement(childRelation.ChildTable);
			DbParameter parameter = null;
			StringBuilder query = new StringBuilder();
			StringBuilder filter = new StringBuilder();
			query.Append("Select count(*) from " + childRelation.ChildTable);
			if (!string.IsNullOrEmpty(childRelation.ChildTenantColumnProperty) && !string.IsNullOrEmpty(tenantId))
			{
				filter.Append(childRelation.ChildTenantColumnProperty + "= @" + childRelation.ChildTenantColumnProperty );

			}
			// The status filter applies only to soft-deleted relations, with the status parameter
			// bound to true.
			if (!string.IsNullOrEmpty(childRelation.ChildStatusColumnProperty) && childRelation.SoftDelete)
			{
				if (!string.IsNullOrEmpty(filter.ToString()))
				{
					filter.Append(" and ");
				}
				filter.Append(childRelation.ChildStatusColumnProperty + "= @" + childRelation.ChildStatusColumnProperty);
			}
			// The foreign key condition is mandatory; a missing column or reference id throws
			// before any connection is made.
			if (string.IsNullOrEmpty(childRelation.ChildForeignKeyColumnName) || string.IsNullOrEmpty(referenceId))
			{
				throw new ArgumentException("ReferenceId or ForeignKeyColumn is empty", "referenceId");
			}
			if (!string.IsNullOrEmpty(filter.ToString()))
			{
				filter.Append(" and ");
			}
			filter.Append(childRelation.ChildForeignKeyColumnName + "= @" + childRelation.ChildForeignKeyColumnName);
			query.Append(" Where " + filter.ToString());
			// As in GetChildData, the child table's connection string replaces this instance's only
			// while the database is created.
			string previousConnectionStringName = this.connectionStringName;
			if (masterDataElement != null && !string.IsNullOrEmpty(masterDataElement.ConnectionstringNameProperty))
			{
				this.connectionStringName = masterDataElement.ConnectionstringNameProperty;
			}
			Database dataBase;
			try
			{
				dataBase = CelloDbFactory.CreateDataBase(GetConnectionStringName());
			}
			finally
			{
				this.connectionStringName = previousConnectionStringName;
			}
			DbCommand dbCommand = dataBase.DbProviderFactory.CreateCommand();
			dbCommand.CommandText = query.ToString();
			dbCommand.CommandType = CommandType.Text;
			if (!string.IsNullOrEmpty(childRelation.ChildTenantColumnProperty) && !string.IsNullOrEmpty(tenantId))
			{
				parameter = dataBase.DbProviderFactory.CreateParameter();
				parameter.ParameterName = "@" + childRelation.ChildTenantColumnProperty;
				parameter.Value = tenantId;
				dbCommand.Parameters.Add(parameter);
			}
			if (!string.IsNullOrEmpty(childRelation.ChildStatusColumnProperty) && childRelation.SoftDelete)
			{
				parameter = dataBase.DbProviderFactory.CreateParameter();
				parameter.ParameterName = "@" + childRelation.ChildStatusColumnProperty;
				parameter.Value = true;
				dbCommand.Parameters.Add(parameter);
			}
			parameter = dataBase.DbProviderFactory.CreateParameter();
			parameter.ParameterName = "@" + childRelation.ChildForeignKeyColumnName;
			parameter.Value = referenceId;
			dbCommand.Parameters.Add(parameter);
			// The unboxing cast requires the provider to return the count as an Int32.
			return (int)dataBase.ExecuteScalar(dbCommand);
		}
	}
}
