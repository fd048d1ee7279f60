/*
 * Reads tenant scope definitions, per-entity scope bridge settings and tenant hierarchy rows from
 * a SQL store for access control. The scope and entity-scope lookups each build a text command on
 * a Database from CelloDbFactory, keep only active rows, and map every row through a private
 * reader helper. The hierarchy and access checks instead hand a FetchQuery, built from the entity,
 * fetch type and operational tenant, to DBAccess and read TenantDetails rows from it. Every method
 * opens its own command against the same connection string name, and no state is kept between
 * calls. Adding a scope is not supported.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using NorbeVex.DAL;
using NorbeVex.Model;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.TenantManagement;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.SqlDAL.AccessControlManagement
{
    /// <summary>
    /// Holds no fields, so every call creates its own Database or DBAccess object and command, and
    /// nothing carries over from one call to the next.
    /// </summary>
    public class TenantScopeDAL : ITenantScopeDAL
    {
        #region method

        public void AddTenantScope(TenantScope tenantScope)
        {
            // Adding a scope is not supported through this class; every call throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public TenantScope GetTenantScope(string tenantScopeId)
        {
            // The id is checked by Guard.NullOrEmpty before any database work starts.
            Guard.NullOrEmpty("tenantScopeId", tenantScopeId);
            // Both values are sent as parameters, and only rows whose status matches true are
            // returned, so an inactive scope reads as not found.
            string query = "Select * from TenantScope where TenantScope_Id=@tenantScopeId and TenantScope_Status=@status";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query;
            cmd.CommandType = CommandType.Text;

            DbParameter paramTenantScopeId = database.DbProviderFactory.CreateParameter();
            paramTenantScopeId.ParameterName = "@tenantScopeId";
            paramTenantScopeId.Value = tenantScopeId;
            paramTenantScopeId.DbType = DbType.String;
            cmd.Parameters.Add(paramTenantScopeId);

            paramTenantScopeId = database.DbProviderFactory.CreateParameter();
            paramTenantScopeId.ParameterName = "@status";
            // No DbType is set for this parameter, so the provider infers it from the boolean
            // value.
            paramTenantScopeId.Value = true;
            cmd.Parameters.Add(paramTenantScopeId);

            using (IDataReader dataReader = database.ExecuteReader(cmd))
            {
                // Only the first matching row is mapped and the reader is disposed on return; if
                // no row matches, the method falls through and returns null.
                if (dataReader.Read())
                {
                    return ReadTenantScopeFromReader(dataReader);
                }
            }
            return null;
        }

        public Dictionary<string, TenantScope> GetAllTenantScope()
        {
            // Only active scopes are read, and one fixed scope id written into the SQL text is
            // excluded, so that scope never appears here even when it is active.
            string query = "Select * from TenantScope where TenantScope_Status=@status and TenantScope_Id != '98553388-ea8f-e111-95b3-000c29c8e241'"; ;
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query;
            cmd.CommandType = CommandType.Text;

            DbParameter paramTenantScopeId = database.DbProviderFactory.CreateParameter();
            paramTenantScopeId.ParameterName = "@status";
            paramTenantScopeId.Value = true;
            paramTenantScopeId.DbType = DbType.String;
            cmd.Parameters.Add(paramTenantScopeId);

            // Keyed by scope id, so if two rows share an id the first one read is kept; with no
            // rows the result is an empty dictionary, not null.
            Dictionary<string, TenantScope> tenantScopeList = new Dictionary<string, TenantScope>();
            using (IDataReader dataReader = database.ExecuteReader(cmd))
            {
                while (dataReader.Read())
                {
                    TenantScope tenantScope = ReadTenantScopeFromReader(dataReader);
                    if (!tenantScopeList.ContainsKey(tenantScope.Id))
                    {
                        tenantScopeList.Add(tenantScope.Id, tenantScope);
                    }
                }
            }
            return tenantScopeList;
        }

        /// <summary>
        /// Looks up the active bridge setting for one entity and returns the first matching row, or
        /// null when none matches.
        /// </summary>
        public EntityBasedTenantScope GetEntityBasedTenantScope(string entityId)
        {
            Guard.NullOrEmpty("entityId", entityId);
            string query = "Select * from EntityBasedTenantScope where EntityBasedTenantScope_EntityId=@entityId and EntityBasedTenantScope_Status=@status";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query;
            cmd.CommandType = CommandType.Text;

            DbParameter paramTenantScopeId = database.DbProviderFactory.CreateParameter();
            paramTenantScopeId.ParameterName = "@entityId";
            paramTenantScopeId.Value = entityId;
            paramTenantScopeId.DbType = DbType.String;
            cmd.Parameters.Add(paramTenantScopeId);

            paramTenantScopeId = database.DbProviderFactory.CreateParameter();
            paramTenantScopeId.ParameterName = "@status";
            paramTenantScopeId.Value = true;
            cmd.Parameters.Add(paramTenantScopeId);

            using (IDataReader dataReader = database.ExecuteReader(cmd))
            {
                if (dataReader.Read())
                {
                    return ReadEntityBasedTenantScopeFromReader(dataReader);
                }
            }
            return null;
        }

        public Dictionary<string, EntityBasedTenantScope> GetAllEntityBasedTenantScope()
        {
            // The status filter is the literal 1 in the SQL text rather than a parameter, and
            // there is no id exclusion as in GetAllTenantScope.
            string query = "Select * from EntityBasedTenantScope where EntityBasedTenantScope_Status=1";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = database.DbProviderFactory.CreateCommand();
            cmd.CommandText = query;
            cmd.CommandType = CommandType.Text;

            using (IDataReader dataReader = database.ExecuteReader(cmd))
            {
                Dictionary<string, EntityBasedTenantScope> entityBasedTenantScopeList = new Dictionary<string, EntityBasedTenantScope>();
                while (dataReader.Read())
                {
                    EntityBasedTenantScope tenantScope = ReadEntityBasedTenantScopeFromReader(dataReader);
                    // Keyed by EntityId rather than row Id, so rows (id1, Tenant) and (id2,
                    // Tenant) give a single Tenant entry holding id1, the first row read.
                    if (!entityBasedTenantScopeList.ContainsKey(tenantScope.EntityId))
                    {
                        entityBasedTenantScopeList.Add(tenantScope.EntityId, tenantScope);
                    }
                }
                return entityBasedTenantScopeList;
            }
        }

        /// <summary>
        /// Returns the TenantDetails rows selected by FetchQuery for the given entity, fetch type
        /// and operational tenant, keyed by tenant code.
        /// </summary>
        public Dictionary<string, TenantDetails> GetTenantHierarchy(string entityId, FetchType fetchType, string operationalTenantId)
        {
            StringBuilder selectCondition = new StringBuilder();
            selectCondition.Append("select * from TenantDetails ");
            FetchQuery query = new FetchQuery(entityId, fetchType, GetConnectionStringName(), operationalTenantId) { SelectCondition = selectCondition };
            // Tenant_Code is always the bridge column here, whereas the access checks switch to
            // Tenant_ParentTenantId for the Tenant entity.
            query.TenantBridgeCondition = "Tenant_Code";
            DBAccess dbUtil = new DBAccess(GetConnectionStringName());
            using (IDataReader dataReader = dbUtil.ExecuteReader(query))
            {
                Dictionary<string, TenantDetails> tenantDetailsList = new Dictionary<string, TenantDetails>();
                TenantDetails tenantDetails = null;
                while (dataReader.Read())
                {
                    tenantDetails = GetTenantDetailsFromReader(dataReader);
                    // Identifier holds Tenant_Code, so duplicate rows for the same tenant collapse
                    // to the first one read.
                    if (!tenantDetailsList.ContainsKey(tenantDetails.Identifier))
                    {
                        tenantDetailsList.Add(tenantDetails.Identifier, tenantDetails);
                    }
                }
                return tenantDetailsList;
            }

        }

        /// <summary>
        /// Counts the fetched rows whose Tenant_Code equals accessTenantId; access is granted when
        /// that count is above zero.
        /// </summary>
        public bool CheckTenantAccess(string entityId, string accessTenantId, FetchType fetchType, string operationalTenantId)
        {
            StringBuilder selectCondition = new StringBuilder();
            selectCondition.Append("select count(*) from TenantDetails ");
            string bridgeValue = "Tenant_Code";
            // For the entity "Tenant", in any letter case, the bridge column is
            // Tenant_ParentTenantId, otherwise Tenant_Code; entityId must not be null, because
            // Equals is called on it.
            if (entityId.Equals("Tenant", StringComparison.OrdinalIgnoreCase))
            {
                bridgeValue = "Tenant_ParentTenantId";
            }
            FetchQuery query = new FetchQuery(entityId, fetchType, GetConnectionStringName(), operationalTenantId) { SelectCondition = selectCondition };
            query.TenantBridgeCondition = bridgeValue;
            query.FilterCondition = new StringBuilder();
            // The tenant being checked is passed as the @tenantId parameter instead of being
            // written into the filter text.
            query.FilterCondition.Append("Tenant_Code = @tenantId");
            query.AddParameter("@tenantId", accessTenantId);
            DBAccess dbUtil = new DBAccess(GetConnectionStringName());
            // The scalar is cast directly to int, so the count has to come back as an int.
            return (int)dbUtil.ExecuteScalar(query) > 0;
        }

        /// <summary>
        /// Runs the scope query once with no tenant filter, collects the distinct codes it returns,
        /// then marks each requested tenant true or false against that set.
        /// </summary>
        public Dictionary<string, bool> CheckTenantAccess(string entityId, string[] accessTenantIds, FetchType fetchType, string operationalTenantId)
        {
            StringBuilder selectCondition = new StringBuilder();
            selectCondition.Append("select Tenant_Code from TenantDetails ");
            string bridgeValue = "Tenant_Code";
            if (entityId.Equals("Tenant", StringComparison.OrdinalIgnoreCase))
            {
                bridgeValue = "Tenant_ParentTenantId";
            }
            FetchQuery query = new FetchQuery(entityId, fetchType, GetConnectionStringName(), operationalTenantId) { SelectCondition = selectCondition };
            query.TenantBridgeCondition = bridgeValue;
            DBAccess dbUtil = new DBAccess(GetConnectionStringName());
            using (IDataReader dataReader = dbUtil.ExecuteReader(query))
            {

                List<string> accessibleTenantIds = new List<string>();
                Dictionary<string, bool> accessibleTenantDetails = null;
                while (dataReader.Read())
                {
                    // Codes are gathered into a list without duplicates; each Contains check scans
                    // the list.
                    if (!accessibleTenantIds.Contains(dataReader["Tenant_Code"].ToString()))
                    {
                        accessibleTenantIds.Add(dataReader["Tenant_Code"].ToString());
                    }
                }
                // When the query returns no rows, the result stays null even if accessTenantIds
                // has entries, so callers get null rather than a map of false values.
                if (accessibleTenantIds.Count > 0)
                {
                    accessibleTenantDetails = new Dictionary<string, bool>();
                    // Example: fetched codes {A, B} and requested [A, C, A] give {A: true, C:
                    // false}; the repeated A is skipped by ContainsKey. Matching uses the default
                    // case-sensitive string comparison.
                    foreach (var tenant in accessTenantIds)
                    {
                        if (!accessibleTenantDetails.ContainsKey(tenant))
                        {
                            if (accessibleTenantIds.Contains(tenant))
                            {
                                accessibleTenantDetails.Add(tenant, true);
                            }
                            else
                            {
                                accessibleTenantDetails.Add(tenant, false);
                            }
                        }
                    }
                }
                return accessibleTenantDetails;
            }
        }
        #endregion method

        #region Private Method

        /// <summary>
        /// Builds one TenantDetails from the current row; columns read through the indexer and
        /// ToString give an empty string for DBNull, while the remaining columns go through the
        /// DbHelper conversions.
        /// </summary>
        private static TenantDetails GetTenantDetailsFromReader(IDataReader dataReader)
        {
            TenantDetails tenantDetails = new TenantDetails
            {
                TenantCode = dataReader["Tenant_Code"].ToString(),
                TenantCodeString = dataReader["Tenant_CodeString"].ToString()
            };
            // Identifier repeats the tenant code because GetTenantHierarchy uses it as the
            // dictionary key.
            tenantDetails.Identifier = dataReader["Tenant_Code"].ToString();
            tenantDetails.TenantName = dataReader["Tenant_Name"].ToString();
            tenantDetails.Website = DbHelper.ToNullableString(dataReader, "Tenant_Website");
            tenantDetails.Description = DbHelper.ToNullableString(dataReader, "Tenant_Description");
            tenantDetails.AddressID = DbHelper.ToNullableString(dataReader, "Tenant_AddressID");
            tenantDetails.BillingAddressId = DbHelper.ToNullableString(dataReader, "Tenant_BillingAddressID");
            tenantDetails.BillingContactId = DbHelper.ToNullableString(dataReader, "Tenant_BillingContactID");
            tenantDetails.BillingType = DbHelper.ToNullableString(dataReader, "Tenant_BillingType");
            tenantDetails.ApprovalStatus = dataReader["Tenant_ApprovalStatus"].ToString();
            tenantDetails.ContactId = DbHelper.ToNullableString(dataReader, "Tenant_ContactID");
            tenantDetails.CreatedBy = dataReader["Tenant_CreatedBy"].ToString();
            tenantDetails.CreatedOn = DbHelper.ToDateTime(dataReader, "Tenant_CreatedOn");
            tenantDetails.UpdatedBy = DbHelper.ToNullableString(dataReader, "Tenant_UpdatedBy");
            tenantDetails.UpdatedOn = DbHelper.ToDateTime(dataReader, "Tenant_UpdatedOn");
            tenantDetails.PaymentType = DbHelper.ToNullableString(dataReader, "Tenant_PaymentTypeCode");
            tenantDetails.URL = DbHelper.ToNullableString(dataReader, "Tenant_URL");
            tenantDetails.BillOther = DbHelper.ToBool(dataReader, "Tenant_BillOther");
            tenantDetails.IsProductAdmin = DbHelper.ToBool(dataReader, "Tenant_IsProductAdmin");
            tenantDetails.Status = DbHelper.ToBool(dataReader, "Tenant_Status");
            tenantDetails.ParentTenantId = dataReader["Tenant_ParentTenantId"].ToString();
            tenantDetails.CompanySize = DbHelper.ToNullableString(dataReader, "Tenant_Size");
            tenantDetails.EnableAutoDebit = DbHelper.ToBool(dataReader, "Tenant_EnableAutoDebit");
            tenantDetails.IsSelfRegistered = DbHelper.ToBool(dataReader, "Tenant_IsSelfRegistered");
            tenantDetails.DataPartitionId = DbHelper.ToNullableString(dataReader, "Tenant_DataPartitionId");
            return tenantDetails;
        }

        /// <summary>
        /// Maps the id, entity id and bridge condition as strings; a DBNull column becomes an empty
        /// string.
        /// </summary>
        private static EntityBasedTenantScope ReadEntityBasedTenantScopeFromReader(IDataReader dataReader)
        {
            EntityBasedTenantScope tenantScope = new EntityBasedTenantScope();
            tenantScope.Id = dataReader["EntityBasedTenantScope_Id"].ToString();
            tenantScope.EntityId = dataReader["EntityBasedTenantScope_EntityId"].ToString();
            tenantScope.BridgeCondition = dataReader["EntityBasedTenantScope_BridgeCondition"].ToString();
            return tenantScope;
        }

        /// <summary>
        /// Every query in this class connects through this one connection string name.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        private static TenantScope ReadTenantScopeFromReader(IDataReader dataReader)
        {
            TenantScope tenantScope = new TenantScope();
            tenantScope.Id = dataReader["TenantScope_Id"].ToString();
            tenantScope.Name = dataReader["TenantScope_Name"].ToString();
            tenantScope.Description = dataReader["TenantScope_Description"].ToString();
            tenantScope.FilterQuery = dataReader["TenantScope_FilterQuery"].ToString();
            tenantScope.CreatedBy = dataReader["TenantScope_CreatedBy"].ToString();
            // CreatedOn is converted directly, so the column must hold a value; Convert.ToDateTime
            // throws on DBNull.
            tenantScope.CreatedOn = Convert.ToDateTime(dataReader["TenantScope_CreatedOn"]);
            // DBNull.ToString returns an empty string, so a null UpdatedBy or UpdatedOn leaves the
            // property at its default instead of reaching a conversion.
            if (!string.IsNullOrEmpty(dataReader["TenantScope_UpdatedBy"].ToString()))
            {
                tenantScope.UpdatedBy = dataReader["TenantScope_UpdatedBy"].ToString();
            }
            if (!string.IsNullOrEmpty(dataReader["TenantScope_UpdatedOn"].ToString()))
            {
                tenantScope.UpdatedOn = Convert.ToDateTime(dataReader["TenantScope_UpdatedOn"]);
            }

            // Status is converted through its string form: a boolean column reads as "True" or
            // "False", which Convert.ToBoolean accepts, but other text such as "1" throws
            // FormatException.
            tenantScope.Status = Convert.ToBoolean(dataReader["TenantScope_Status"].ToString());

            return tenantScope;
        }
        #endregion Private Method

    }
}
