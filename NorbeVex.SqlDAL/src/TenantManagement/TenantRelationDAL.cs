/*
 * Stores and reads parent-child links between tenants in two tables: TenantRelationMappings holds
 * one row per direct link, and TenantRelationExpanded holds one row per descendant-ancestor pair
 * with its level. Queries about direct links join TenantRelationMappings. Queries about the whole
 * hierarchy, such as all descendants, grandchildren or ancestor chains, read the expanded table
 * instead. ExpandTenantRelation fills the expanded table by walking mappings upward, and
 * DeleteTenantRelationExpanded clears it by mapping ID; the EntityDAL overrides create, fetch,
 * search, update and delete single mappings without writing to that table. Most calls build a
 * parameterised query, call Context.ElevatePrivilege, run it through a DBAccess
 * WithoutTenantContext method and then call Context.ClearPrivilegeElevation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using NorbeVex.DAL;
using NorbeVex.Model.TenantManagement;
using System.Globalization;
using NorbeVex.DAL.TenantManagement;
using NorbeVex.Library.Encryption;
using System.Text;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using System.Linq.Expressions;
using System.Data.Common;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.UserManagement;

namespace NorbeVex.SqlDAL.TenantManagement
{
    /// <summary>
    /// Denotes the TenantRelationDAL for TenantRelationManager
    /// </summary>
    public class TenantRelationDAL : EntityDAL<TenantRelationMapping>, ITenantRelationDAL
    {
        #region Constants

        /// <summary>
        /// Represents the TenantRelationTypeId of Subtenants
        /// </summary>
        private const string subTenantRelationTypeId = "F5AD27A7-6BCE-468F-A9CF-070CCE582E2C";

        #endregion Constants


        #region Methods

        /// <summary>
        /// Every FetchQuery, InsertQuery, DeleteQuery, UpdateQuery, DBAccess and CelloDbFactory
        /// call in this class takes its connection string name from here, so changing it moves all
        /// of them to another configured connection at once.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Copies the tenant columns at the reader's current row into a new TenantDetails; every
        /// caller selects TD.*, and each column named below must be present in the result set.
        /// Tenant_Code fills both TenantCode and Identifier, which is why callers can key
        /// dictionaries by TenantCode. Columns read with ToString() give an empty string, not null,
        /// when the value is NULL, because DBNull.ToString() returns string.Empty.
        /// </summary>
        private static TenantDetails GetTenantDetailsFromReader(IDataReader dataReader)
        {
            // The nullable and boolean columns go through DbHelper, while code, name, approval
            // status, creator and parent code are read straight from the indexer and converted
            // with ToString().
            TenantDetails tenantDetail = new TenantDetails
            {
                TenantCode = dataReader["Tenant_Code"].ToString(),
                Identifier = dataReader["Tenant_Code"].ToString(),
                TenantCodeString = dataReader["Tenant_CodeString"].ToString(),
                TenantName = dataReader["Tenant_Name"].ToString(),
                Website = DbHelper.ToNullableString(dataReader, "Tenant_Website"),
                Description = DbHelper.ToNullableString(dataReader, "Tenant_Description"),
                AddressID = DbHelper.ToNullableString(dataReader, "Tenant_AddressID"),
                BillingAddressId = DbHelper.ToNullableString(dataReader, "Tenant_BillingAddressID"),
                BillingContactId = DbHelper.ToNullableString(dataReader, "Tenant_BillingContactID"),
                BillingType = DbHelper.ToNullableString(dataReader, "Tenant_BillingType"),
                ApprovalStatus = dataReader["Tenant_ApprovalStatus"].ToString(),
                ContactId = DbHelper.ToNullableString(dataReader, "Tenant_ContactID"),
                CreatedBy = dataReader["Tenant_CreatedBy"].ToString(),
                CreatedOn = DbHelper.ToDateTime(dataReader, "Tenant_CreatedOn"),
                UpdatedBy = DbHelper.ToNullableString(dataReader, "Tenant_UpdatedBy"),
                UpdatedOn = DbHelper.ToDateTime(dataReader, "Tenant_UpdatedOn"),
                PaymentType = DbHelper.ToNullableString(dataReader, "Tenant_PaymentTypeCode"),
                URL = DbHelper.ToNullableString(dataReader, "Tenant_URL"),
                BillOther = DbHelper.ToBool(dataReader, "Tenant_BillOther"),
                IsProductAdmin = DbHelper.ToBool(dataReader, "Tenant_IsProductAdmin"),
                Status = DbHelper.ToBool(dataReader, "Tenant_Status"),
                ParentTenantId = dataReader["Tenant_ParentTenantId"].ToString(),
                CompanySize = DbHelper.ToNullableString(dataReader, "Tenant_Size"),
                EnableAutoDebit = DbHelper.ToBool(dataReader, "Tenant_EnableAutoDebit"),
                IsSelfRegistered = DbHelper.ToBool(dataReader, "Tenant_IsSelfRegistered"),
                DataPartitionId = DbHelper.ToNullableString(dataReader, "Tenant_DataPartitionId")
            };
            return tenantDetail;
        }

        /// <summary>
        /// Fetches tenant relation types.
        /// </summary>
        /// <returns>Tenant relation types</returns>
        public List<TenantRelationType> GetAllTenantRelationTypes()
        {
            // The reader below looks these columns up by name, so the SELECT list and the indexer
            // names must change together.
            StringBuilder selectCondition = new StringBuilder();
            selectCondition.Append("SELECT TenantRelationType_ID,TenantRelationType_Name,TenantRelationType_CreatedBy,TenantRelationType_CreatedOn");
            selectCondition.Append(",TenantRelationType_UpdateBy,TenantRelationType_UpdateOn,TenantRelationType_Status FROM TenantRelationTypes");

            // Only relation types whose Status is 1 are returned; a type with Status 0 is left out
            // of this list.
            FetchQuery query = new FetchQuery(GetConnectionStringName())
            {
                SelectCondition = selectCondition,
                FilterCondition = new StringBuilder("TenantRelationType_Status=1")
            };

            IDataReader dataReader = null;
            try
            {
                DBAccess dataManager = new DBAccess(GetConnectionStringName());
                // Elevation is raised inside the try so that the finally block turns it off again
                // even when the query or the row mapping throws; most readers below repeat this
                // pairing.
                Context.ElevatePrivilege();

                dataReader = dataManager.ExecuteReaderWithoutTenantContext(query);

                // The list is created before the null check, so a null reader yields an empty list
                // rather than null.
                List<TenantRelationType> lstTenantRelationTypes = new List<TenantRelationType>();

                if (dataReader != null)
                {
                    while (dataReader.Read())
                    {
                        TenantRelationType mapping = new TenantRelationType
                            {
                                ID = dataReader["TenantRelationType_ID"].ToString(),
                                Name = dataReader["TenantRelationType_Name"].ToString(),
                                CreatedBy = dataReader["TenantRelationType_CreatedBy"].ToString(),
                                CreatedOn = Convert.ToDateTime(dataReader["TenantRelationType_CreatedOn"]),
                                Status = Convert.ToBoolean(dataReader["TenantRelationType_Status"]),
                                UpdatedBy = dataReader["TenantRelationType_UpdateBy"].ToString()
                            };
                        // UpdateOn is NULL for a type that was never updated: DBNull.ToString() is
                        // empty, so the check skips the conversion that would otherwise throw
                        // InvalidCastException. CreatedOn and Status have no such check, so a NULL
                        // in either makes this method throw.
                        if (!string.IsNullOrEmpty(dataReader["TenantRelationType_UpdateOn"].ToString()))
                        {
                            mapping.UpdatedOn = Convert.ToDateTime(dataReader["TenantRelationType_UpdateOn"]);
                        }
                        lstTenantRelationTypes.Add(mapping);
                    }
                }
                return lstTenantRelationTypes;
            }
            finally
            {
                // Closes the reader only when one was returned and is still open, so this works
                // both when the query failed before a reader existed and after the loop has
                // consumed it.
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                // Runs on both return and exception, so the elevation raised above never outlives
                // this call.
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Fetches list of related tenants for the parent tenant passed.
        /// </summary>
        /// <param name="parentTenantCode">Parent tenant whose related tenants has to be fetched</param>
        /// <returns>List of related tenants</returns>
        public List<TenantRelation> GetRelatedTenants(string parentTenantCode)
        {
            // Returns an empty list, not null, when the parent has no mappings or the reader is
            // null.
            List<TenantRelation> lstRelatedTenantDetails = new List<TenantRelation>();

            StringBuilder selectCondition = new StringBuilder();
            selectCondition.Append("SELECT trm.TenantRelationMapping_ID, trt.TenantRelationType_Name, td.Tenant_Name FROM TenantRelationMappings trm");
            selectCondition.Append(" INNER JOIN TenantRelationTypes trt ON trt.TenantRelationType_ID = trm.TenantRelationMapping_TenantRelationTypeID");
            // The inner joins drop any mapping whose relation type row or tenant row is missing.
            // No status filter is applied to mappings, types or tenants, so rows with Status 0 are
            // returned as well.
            selectCondition.Append(" INNER JOIN TenantDetails td ON td.Tenant_Code = trm.TenantRelationMapping_ChildTenantID");

            StringBuilder filterCondition = new StringBuilder(" trm.TenantRelationMapping_ParentTenantID=@parentTenantID");

            FetchQuery query = new FetchQuery(GetConnectionStringName())
            {
                SelectCondition = selectCondition,
                FilterCondition = filterCondition
            };

            IDataReader dataReader = null;
            try
            {
                // Add Tenant Parameter
                DbParameter parameter = query.CreateParameter();
                parameter.ParameterName = "@parentTenantID";
                parameter.Value = parentTenantCode;
                // The parent code is bound as a parameter instead of being spliced into the SQL
                // text, so its value is never parsed as SQL.
                query.AddParameter(parameter);
                DBAccess dataManager = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dataReader = dataManager.ExecuteReaderWithoutTenantContext(query);

                if (dataReader != null)
                {
                    while (dataReader.Read())
                    {
                        // Values are read by position in the SELECT order above, so reordering the
                        // SELECT list changes which value lands in each property; ParentTenantId
                        // is copied from the argument, not read from the row.
                        TenantRelation relatedTenant = new TenantRelation
                            {
                                ID = dataReader[0].ToString(),
                                ParentTenantId = parentTenantCode,
                                ChildTenantId = dataReader[2].ToString(),
                                RelationTypeName = dataReader[1].ToString()
                            };
                        lstRelatedTenantDetails.Add(relatedTenant);
                    }
                }
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                Context.ClearPrivilegeElevation();
            }
            return lstRelatedTenantDetails;
        }

        /// <summary>
        /// Fetches Tenant Relation for the Parent-Child Tenant combination passed.
        /// </summary>
        /// <param name="parentTenantId">parent tenant code</param>
        /// <param name="childTenantId">child tenant code</param>
        /// <returns>Tenant Relation details</returns>
        public TenantRelation GetTenantRelation(string parentTenantId, string childTenantId)
        {
            // Looks up the mapping for exactly this parent and child pair. It returns null when no
            // mapping exists, when the mapping's relation type row is missing (inner join) or when
            // the reader is null. Mapping status is not checked, so a soft-deleted link is still
            // returned.
            StringBuilder selectCondition = new StringBuilder();
            selectCondition.Append("SELECT TRM.TenantRelationMapping_ID, TRT.TenantRelationType_Name FROM TenantRelationMappings TRM");
            selectCondition.Append(" INNER JOIN TenantRelationTypes TRT ON trt.TenantRelationType_ID = trm.TenantRelationMapping_TenantRelationTypeID");

            StringBuilder filterCondition = new StringBuilder(" TRM.TenantRelationMapping_ParentTenantID=@parentTenantID and TRM.TenantRelationMapping_ChildTenantID=@childTenantId");

            FetchQuery query = new FetchQuery(GetConnectionStringName())
            {
                SelectCondition = selectCondition,
                FilterCondition = filterCondition
            };

            IDataReader dataReader = null;
            try
            {
                // Add Tenant Parameters
                DbParameter parameter = query.CreateParameter();
                parameter.ParameterName = "@parentTenantID";
                parameter.Value = parentTenantId;
                query.AddParameter(parameter);

                parameter = query.CreateParameter();
                parameter.ParameterName = "@childTenantId";
                parameter.Value = childTenantId;
                // Both codes are bound separately; the names here must match @parentTenantID and
                // @childTenantId in the filter text exactly.
                query.AddParameter(parameter);
                DBAccess dataManager = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();

                dataReader = dataManager.ExecuteReaderWithoutTenantContext(query);

                TenantRelation relation = null;
                // Only the first row is read. If several mappings join the same pair, for example
                // under different relation types, the query has no ORDER BY, so which one is
                // returned depends on the row order the database produces.
                if (dataReader != null && dataReader.Read())
                {
                    relation = new TenantRelation
                        {
                            ID = dataReader["TenantRelationMapping_ID"].ToString(),
                            ParentTenantId = parentTenantId,
                            ChildTenantId = childTenantId,
                            RelationTypeName = dataReader["TenantRelationType_Name"].ToString()
                        };
                }
                return relation;
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Fetches list of immediate child tenants for a given Tenant, only if active
        /// </summary>
        /// <param name="parentTenantId">TenantId</param>
        /// <returns>List of Tenants</returns>
        public Dictionary<string, TenantDetails> GetAllActiveImmediateChildTenants(string parentTenantId)
        {
            // Returns direct children only, taken from TenantRelationMappings, where both the
            // mapping and the child tenant have Status 1. The Tenant_Status test sits in the join
            // condition, so an inactive child is simply absent from the result.
            IDataReader dataReader = null;

            try
            {
                StringBuilder selectCondition = new StringBuilder();
                selectCondition.Append("select TD.* from TenantRelationMappings TRM inner join TenantDetails TD on TRM.TenantRelationMapping_ChildTenantID = TD.Tenant_Code and TD.Tenant_Status = 1");
                // The ORDER BY is carried at the end of the filter text, so any predicate added
                // later has to go before it in this string.
                StringBuilder filterCondition = new StringBuilder(" TRM.TenantRelationMapping_ParentTenantID = @parentTenantID and TRM.TenantRelationMapping_Status = 1 order by TD.Tenant_Name");

                FetchQuery query = new FetchQuery(GetConnectionStringName())
                {
                    SelectCondition = selectCondition,
                    FilterCondition = filterCondition
                };

                // Add Tenant Parameters
                DbParameter parameter = query.CreateParameter();
                parameter.ParameterName = "@parentTenantID";
                parameter.Value = parentTenantId;
                query.AddParameter(parameter);

                DBAccess dataManager = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dataReader = dataManager.ExecuteReaderWithoutTenantContext(query);

                // An empty dictionary is returned when nothing matches or the reader is null; this
                // method never returns null.
                Dictionary<string, TenantDetails> tenantDetails = new Dictionary<string, TenantDetails>();

                if (dataReader != null)
                {
                    while (dataReader.Read())
                    {
                        TenantDetails tenant = GetTenantDetailsFromReader(dataReader);

                        // A child linked to the same parent by more than one active mapping comes
                        // back once per mapping. The ContainsKey check keeps the first row and
                        // avoids the ArgumentException that Dictionary.Add throws on a duplicate
                        // key.
                        if (!tenantDetails.ContainsKey(tenant.TenantCode))
                        {
                            tenantDetails.Add(tenant.TenantCode, tenant);
                        }
                    }
                }
                return tenantDetails;
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Fetches a list of child tenants, immediate to the given parent tenant.
        /// </summary>
        /// <param name="parentTenantId">Parent Tenantcode</param>
        /// <returns>list of child tenants</returns>
        public Dictionary<string, TenantDetails> GetAllImmediateChildTenants(string parentTenantId)
        {
            // Same direct-child lookup as GetAllActiveImmediateChildTenants. It also admits
            // inactive children that are not approved and has no ORDER BY.
            IDataReader dataReader = null;

            try
            {
                StringBuilder selectCondition = new StringBuilder();
                // Tenant filter: active tenants always pass, and inactive ones pass only when
                // their approval status differs from @approvalStatus. For example, Status 0 with
                // ApprovalStatus "Pending" is returned, while Status 0 with "Approved" is not. In
                // SQL, <> on NULL is not true, so an inactive tenant with a NULL approval status
                // is excluded too.
                selectCondition.Append("select TD.* from TenantRelationMappings TRM inner join TenantDetails TD on TRM.TenantRelationMapping_ChildTenantID = TD.Tenant_Code and (TD.Tenant_Status =1 or (TD.Tenant_Status = 0 and TD.Tenant_ApprovalStatus <> @approvalStatus))");
                StringBuilder filterCondition = new StringBuilder(" TRM.TenantRelationMapping_ParentTenantID = @parentTenantID and TRM.TenantRelationMapping_Status = 1");

                FetchQuery query = new FetchQuery(GetConnectionStringName())
                {
                    SelectCondition = selectCondition,
                    FilterCondition = filterCondition
                };

                // Add Tenant Parameters
                DbParameter parameter = query.CreateParameter();
                parameter.ParameterName = "@parentTenantID";
                parameter.Value = parentTenantId;
                query.AddParameter(parameter);

                parameter = query.CreateParameter();
                parameter.ParameterName = "@approvalStatus";
                // The text is compared with the stored approval status under the database's
                // collation rules, so it must match the stored value's spelling.
                parameter.Value = "Approved";
                query.AddParameter(parameter);

                DBAccess dataManager = new DBAccess(GetConnectionStringName());

                Context.ElevatePrivilege();

                Dictionary<string, TenantDetails> tenantDetails = new Dictionary<string, TenantDetails>();

                dataReader = dataManager.ExecuteReaderWithoutTenantContext(query);

                if (dataReader != null)
                {
                    while (dataReader.Read())
                    {
                        TenantDetails tenant = GetTenantDetailsFromReader(dataReader);

                        if (!tenantDetails.ContainsKey(tenant.TenantCode))
                        {
                            tenantDetails.Add(tenant.TenantCode, tenant);
                        }
                    }
                }
                return tenantDetails;
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Gets list of child tenants, at all levels, for a given parent tenant
        /// </summary>
        /// <param name="parentTenantId">Tenantcode</param>
        /// <returns>List of child tenants</returns>
        public Dictionary<string, TenantDetails> GetAllChildTenants(string parentTenantId)
        {
            // Reads TenantRelationExpanded, which holds a row for each descendant-ancestor pair at
            // every level, so one flat query returns children, grandchildren and deeper
            // descendants without any recursion here. When those rows were built by
            // ExpandTenantRelation, each descendant has its own row pointing at every ancestor. An
            // inactive middle tenant therefore does not hide its active descendants.
            IDataReader dataReader = null;

            try
            {
                StringBuilder selectCondition = new StringBuilder();
                selectCondition.Append("select TD.* from TenantRelationExpanded TRE inner join TenantDetails TD on TRE.TenantRelationExpanded_ChildTenantId = TD.Tenant_Code and TD.Tenant_Status = 1");
                StringBuilder filterCondition = new StringBuilder(" TRE.TenantRelationExpanded_ParentTenantId = @parentTenantID and TRE.TenantRelationExpanded_Status = 1");

                FetchQuery query = new FetchQuery(GetConnectionStringName())
                {
                    SelectCondition = selectCondition,
                    FilterCondition = filterCondition
                };

                DbParameter parameter = query.CreateParameter();
                parameter.ParameterName = "@parentTenantID";
                parameter.Value = parentTenantId;
                query.AddParameter(parameter);

                DBAccess dataManager = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dataReader = dataManager.ExecuteReaderWithoutTenantContext(query);

                Dictionary<string, TenantDetails> tenantDetails = new Dictionary<string, TenantDetails>();

                if (dataReader != null)
                {
                    while (dataReader.Read())
                    {
                        TenantDetails tenant = GetTenantDetailsFromReader(dataReader);

                        // A descendant that has more than one expanded row for this parent, for
                        // example one reached through more than one mapping, is kept once; the
                        // first row read wins.
                        if (!tenantDetails.ContainsKey(tenant.TenantCode))
                        {
                            tenantDetails.Add(tenant.TenantCode, tenant);
                        }
                    }
                }
                return tenantDetails;
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Gets the count of tenants for the given set of tenant Ids
        /// </summary>
        /// <param name="tenantIds">Tenant Ids</param>
        /// <returns>Returns the count of sub tenants (tenant code - count) for the tenant Ids</returns>
        public Dictionary<Guid, int> GetAllChildTenantsCount(Guid[] tenantIds)
        {
            // Counts the TenantRelationExpanded rows in which each given tenant is the ancestor,
            // regardless of TenantRelationExpanded_Status. IDs with no such rows are absent from
            // the result rather than mapped to 0, so callers need ContainsKey or TryGetValue.
            var result = new Dictionary<Guid, int>();
            // Runs a plain command through the database object from CelloDbFactory instead of
            // FetchQuery and DBAccess, and does not elevate privilege.
            var dataBase = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            var command = dataBase.DbProviderFactory.CreateCommand();

            var queryBuilder = new StringBuilder(@"SELECT TenantRelationExpanded_ParentTenantId AS TenantId, COUNT(*) AS Count
                            FROM TenantRelationExpanded WHERE 1=1");
            queryBuilder.AppendFormat(CultureInfo.InvariantCulture, " AND TenantRelationExpanded_ParentTenantId IN ('{0}')", string.Join("','", tenantIds));
            queryBuilder.Append("GROUP BY TenantRelationExpanded_ParentTenantId");

            command.CommandText = queryBuilder.ToString();

            // The using block disposes the reader even when a row conversion throws.
            using (var dataReader = dataBase.ExecuteReader(command))
            {
                while (dataReader.Read())
                {
                    // GROUP BY gives one row per ancestor ID, so Add never meets a duplicate key
                    // here.
                    result.Add(DbHelper.ToGuid(dataReader, "TenantId"), DbHelper.ToInt(dataReader, "Count"));
                }
            }
            return result;
        }

        /// <summary>
        /// Gets child tenant hierarchy for the given tenant
        /// </summary>
        /// <param name="parentTenantId">Parent tenant code</param>
        /// <returns>List of child tenants, hierarchically</returns>

        public Dictionary<string, TenantDetails> GetChildTenantHierarchy(string parentTenantId)
        {
            // Builds a tree of the active descendants of parentTenantId and returns only its top
            // level; each returned TenantDetails holds its own children in childTenant, nested as
            // deep as the expanded table goes. For example, root R with children A and B, and C
            // under A, gives {A, B} with A.childTenant = {C}.
            IDataReader dataReader = null;
            try
            {
                StringBuilder selectCondition = new StringBuilder();
                // Each row pairs a descendant (TD, found through the expanded table) with its
                // direct parent taken from TenantRelationMappings, so the loop knows which node to
                // hang it under. The mapping join has no status or type filter, so a tenant with
                // several mappings appears in several rows.
                selectCondition.Append("select TRM.TenantRelationMapping_ParentTenantID,TD.* from TenantRelationExpanded TRE inner join TenantDetails TD on TRE.TenantRelationExpanded_ChildTenantId = TD.Tenant_Code and TD.Tenant_Status = 1 inner join TenantRelationMappings TRM on TRM.TenantRelationMapping_ChildTenantID = TRE.TenantRelationExpanded_ChildTenantId");
                // Rows must arrive level by level, because a node can be attached only after its
                // direct parent is in the lookup. Without this ORDER BY, a grandchild read before
                // its parent would be dropped. Example row order: A (parent R, level 1), B (R, 1),
                // C (A, 2).
                StringBuilder filterCondition = new StringBuilder(" TRE.TenantRelationExpanded_ParentTenantId = @parentTenantID and TRE.TenantRelationExpanded_Status = 1 order by TRE.TenantRelationExpanded_Level");

                FetchQuery query = new FetchQuery(GetConnectionStringName())
                {
                    SelectCondition = selectCondition,
                    FilterCondition = filterCondition
                };

                DbParameter parameter = query.CreateParameter();
                parameter.ParameterName = "@parentTenantID";
                parameter.Value = parentTenantId;
                query.AddParameter(parameter);

                DBAccess dataManager = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                dataReader = dataManager.ExecuteReaderWithoutTenantContext(query);

                // tenantDetails is a flat lookup of every node placed so far, keyed by tenant
                // code, and immediateTenants holds the level-one children. Both refer to the same
                // TenantDetails objects, so a child added through the lookup also shows up in the
                // returned tree.
                string mappedTenantId = string.Empty;
                Dictionary<string, TenantDetails> immediateTenants = new Dictionary<string, TenantDetails>();
                Dictionary<string, TenantDetails> tenantDetails = new Dictionary<string, TenantDetails>();

                if (dataReader != null)
                {
                    while (dataReader.Read())
                    {
                        TenantDetails tenant = GetTenantDetailsFromReader(dataReader);
                        // Code of the row tenant's direct parent, used below both to detect
                        // level-one children and to find the node to attach to.
                        mappedTenantId = dataReader["TenantRelationMapping_ParentTenantID"].ToString();

                        // string.Equals(string) compares ordinally and case-sensitively against
                        // the reader value's string form, so parentTenantId must be passed in that
                        // exact form for direct children to be recognised. A null parentTenantId
                        // throws here as soon as a row is read.
                        if (parentTenantId.Equals(mappedTenantId) && !tenantDetails.ContainsKey(tenant.TenantCode))
                        {
                            tenantDetails.Add(tenant.TenantCode, tenant);
                            immediateTenants.Add(tenant.TenantCode, tenantDetails[tenant.TenantCode]);
                        }
                        // For deeper rows the direct parent must already be in the lookup; the
                        // tenant is then added to that parent's childTenant and to the lookup, so
                        // its own children can attach later. A row whose parent was never placed
                        // is ignored, and so is its whole subtree. An inactive middle tenant, for
                        // example, is left out by the TD join.
                        if (tenantDetails.ContainsKey(mappedTenantId))
                        {
                            // childTenant is created the first time a node receives a child, if it
                            // is still null at that point.
                            if (tenantDetails[mappedTenantId].childTenant == null)
                            {
                                tenantDetails[mappedTenantId].childTenant = new Dictionary<string, TenantDetails>();
                            }
                            if (!tenantDetails[mappedTenantId].childTenant.ContainsKey(tenant.TenantCode))
                            {
                                tenantDetails[mappedTenantId].childTenant.Add(tenant.TenantCode, tenant);
                            }
                            if (!tenantDetails.ContainsKey(tenant.TenantCode))
                            {
                                tenantDetails.Add(tenant.TenantCode, tenant);
                            }

                        }
                    }
                }
                // Only the top level is returned; deeper nodes are reachable only through
                // childTenant, and the flat lookup is discarded.
                return immediateTenants;
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                Context.ClearPrivilegeElevation();
            }

        }

        /// <summary>
        /// Fetches skip-level child tenants (2 levels down the hierarchy).
        /// </summary>
        /// <param name="parentTenantId">parent tenant</param>
        /// <returns>alist of skip level child tenants</returns>
        public Dictionary<string, TenantDetails> GetAllSkipLevelChildTenants(string parentTenantId)
        {
            // Returns the grandchildren of parentTenantId (expanded level 2), each with
            // ParentTenant set to its direct parent, the level-one tenant in between.
            // Grandchildren pass by the same active-or-not-approved rule as
            // GetAllImmediateChildTenants, while the middle parent must be active.
            IDataReader dataReader = null;

            try
            {
                StringBuilder selectCondition = new StringBuilder();
                // The middle parent's columns get Parent_ aliases so they do not collide with the
                // TD.* names that GetTenantDetailsFromReader reads.
                selectCondition.Append("select PTD.Tenant_Code Parent_Tenant_Code, PTD.Tenant_CodeString Parent_Tenant_CodeString, PTD.Tenant_Code Parent_Tenant_Code," +
                                        "PTD.Tenant_Name Parent_Tenant_Name, PTD.Tenant_Website Parent_Tenant_Website,PTD.Tenant_Description Parent_Tenant_Description, " +
                                        "PTD.Tenant_ApprovalStatus Parent_Tenant_ApprovalStatus, PTD.Tenant_URL Parent_Tenant_URL,PTD.Tenant_Status Parent_Tenant_Status,");
                selectCondition.Append(" TD.* from TenantRelationExpanded TRE inner join TenantDetails TD on TRE.TenantRelationExpanded_ChildTenantId = TD.Tenant_Code and (TD.Tenant_Status =1 or (TD.Tenant_Status = 0 and TD.Tenant_ApprovalStatus <> @approvalStatus)) ");
                // TRM finds the grandchild's direct parent and PTD loads that parent's row.
                // Because of the inner join, a grandchild whose direct parent is inactive is left
                // out, and a grandchild with several mappings produces one row per direct parent.
                selectCondition.Append(" inner join TenantRelationMappings TRM on TD.Tenant_Code = TRM.TenantRelationMapping_ChildTenantID inner join TenantDetails PTD on TRM.TenantRelationMapping_ParentTenantID = PTD.Tenant_Code and PTD.Tenant_Status = 1 ");

                // Level 2 picks exactly the ancestors two steps above the descendant, so each row
                // is a grandchild of parentTenantId.
                StringBuilder filterCondition = new StringBuilder(" TRE.TenantRelationExpanded_ParentTenantId = @parentTenantID and TRE.TenantRelationExpanded_Status = 1 and TRE.TenantRelationExpanded_Level = 2");

                FetchQuery query = new FetchQuery(GetConnectionStringName())
                {
                    SelectCondition = selectCondition,
                    FilterCondition = filterCondition
                };

                DbParameter parameter = query.CreateParameter();
                parameter.ParameterName = "@parentTenantID";
                parameter.Value = parentTenantId;
                query.AddParameter(parameter);

                parameter = query.CreateParameter();
                parameter.ParameterName = "@approvalStatus";
                parameter.Value = "Approved";
                query.AddParameter(parameter);
                DBAccess dataManager = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();

                dataReader = dataManager.ExecuteReaderWithoutTenantContext(query);

                Dictionary<string, TenantDetails> tenantDetails = new Dictionary<string, TenantDetails>();

                if (dataReader != null)
                {
                    while (dataReader.Read())
                    {
                        TenantDetails tenant = GetTenantDetailsFromReader(dataReader);

                        // Only a subset of the parent's fields is filled, and the rest keep their
                        // defaults. ToString() turns NULL website, description or URL values into
                        // empty strings, and the status is converted with Convert.ToBoolean under
                        // InvariantCulture.
                        tenant.ParentTenant = new TenantDetails
                        {
                            TenantCode = dataReader["Parent_Tenant_Code"].ToString(),
                            Identifier = dataReader["Parent_Tenant_Code"].ToString(),
                            TenantCodeString = dataReader["Parent_Tenant_CodeString"].ToString(),
                            TenantName = dataReader["Parent_Tenant_Name"].ToString(),
                            Website = dataReader["Parent_Tenant_Website"].ToString(),
                            Description = dataReader["Parent_Tenant_Description"].ToString(),
                            ApprovalStatus = dataReader["Parent_Tenant_ApprovalStatus"].ToString(),
                            URL = dataReader["Parent_Tenant_URL"].ToString(),
                            Status = Convert.ToBoolean(dataReader["Parent_Tenant_Status"], CultureInfo.InvariantCulture)
                        };

                        // When a grandchild has several rows, only the first is kept, so
                        // ParentTenant is whichever direct parent came first.
                        if (!tenantDetails.ContainsKey(tenant.TenantCode))
                        {
                            tenantDetails.Add(tenant.TenantCode, tenant);
                        }
                    }
                }
                return tenantDetails;
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Expands a tenant relationship resulting from the entry in the TenantRelationMapping table. It basically trickles through the tenant relation
        /// hierarchy and creates relationships for each level.
        /// </summary>
        /// <param name="mappingId">The mapping id.</param>
        /// <param name="childTenantId">The child tenant id.</param>
        public void ExpandTenantRelation(string mappingId, string childTenantId)
        {
            // Inserts into TenantRelationExpanded one row per ancestor of childTenantId, all
            // tagged with mappingId, so the hierarchy readers can find any ancestor-descendant
            // pair with a single join. Only rows for childTenantId itself are added; its
            // descendants get no new rows here. Existing rows are not checked, so calling this
            // twice for the same mapping inserts the rows twice.
            StringBuilder query = new StringBuilder();
            query.Append("WITH TenantRelationMappings_CTE(ParentId,ChidId,Level)  as ");
            query.Append("( ");
            query.Append("select TenantRelationMapping_ParentTenantID,TenantRelationMapping_ChildTenantID,1 as Level ");
            // Anchor: every mapping whose child is childTenantId, with its direct parent at level
            // 1. No status or relation type filter is applied, and NOLOCK reads without waiting on
            // locks, so uncommitted mapping rows can be picked up.
            query.Append("from TenantRelationMappings WITH (NOLOCK) where TenantRelationMapping_ChildTenantID = @childTenantId ");
            query.Append("union all ");
            query.Append("select TenantRelationMapping_ParentTenantID,TenantRelationMapping_ChildTenantID,CTE.Level +1 ");
            query.Append("from TenantRelationMappings TRM WITH (NOLOCK) ");
            // Recursive step: for each row found so far, the mapping whose child is that row's
            // parent supplies the next ancestor one level up. With A→B→C and childTenantId C, the
            // CTE yields (B, C, 1) and then (A, B, 2), so ParentId gives B at level 1 and A at
            // level 2.
            query.Append("inner join TenantRelationMappings_CTE as CTE on  TRM.TenantRelationMapping_ChildTenantID = CTE.ParentId ");
            query.Append("where TenantRelationMapping_ParentTenantID is not null)");
            query.Append(" insert into TenantRelationExpanded WITH (ROWLOCK) ");
            query.Append(" (TenantRelationExpanded_MappingId,TenantRelationExpanded_ChildTenantId,TenantRelationExpanded_ParentTenantId,TenantRelationExpanded_Level,TenantRelationExpanded_CreatedBy,TenantRelationExpanded_CreatedOn,TenantRelationExpanded_Status) ");
            // Each CTE row becomes one expanded row with the given mappingId and childTenantId,
            // the CTE's ParentId and Level, and Status 1; the A→B→C example inserts (C, B, 1) and
            // (C, A, 2). MAXRECURSION 1000 caps the climb, so a longer chain or a cycle in the
            // mappings makes SQL Server end the statement with an error, and none of its rows are
            // inserted.
            query.Append(" select @mappingId,@childTenantId,ParentId,Level,@createdBy,GETDATE(),1  from TenantRelationMappings_CTE option(MAXRECURSION 1000)");

            InsertQuery insertQuery = new InsertQuery(GetConnectionStringName());
            insertQuery.QueryWithCondition = query;
            DbParameter parameter = null;
            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@mappingId";
            parameter.Value = mappingId;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@childTenantId";
            parameter.Value = childTenantId;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@createdBy";
            // CreatedBy comes from the ambient UserIdentity, not from an argument.
            parameter.Value = UserIdentity.UserId;
            insertQuery.AddParameter(parameter);
            DBAccess dataManager = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            dataManager.ExecuteNonQueryWithOutTenantContext(insertQuery);
            Context.ClearPrivilegeElevation();
        }

        /// <summary>
        /// Deletes the tenant relation expanded.
        /// </summary>
        /// <param name="mappingId">The mapping id.</param>
        public void DeleteTenantRelationExpanded(string mappingId)
        {
            // Removes every expanded row tagged with mappingId, which covers all the ancestor rows
            // that ExpandTenantRelation wrote for that mapping, whatever their level.
            StringBuilder query = new StringBuilder();
            query.Append("DELETE FROM TenantRelationExpanded ");
            DeleteQuery deleteTenantRelatedExpanded = new DeleteQuery(GetConnectionStringName());
            deleteTenantRelatedExpanded.Query = query;
            // The condition keeps the delete to rows of the one mapping; the parameter name must
            // match @mappingId in this text.
            deleteTenantRelatedExpanded.Condition = new StringBuilder(" TenantRelationExpanded_MappingId=@mappingId");
            DbParameter parameter = deleteTenantRelatedExpanded.CreateParameter();
            parameter.ParameterName = "@mappingId";
            parameter.Value = mappingId;
            deleteTenantRelatedExpanded.AddParameter(parameter);
            DBAccess dataManager = new DBAccess(GetConnectionStringName());

            Context.ElevatePrivilege();
            dataManager.ExecuteNonQueryWithOutTenantContext(deleteTenantRelatedExpanded);
            Context.ClearPrivilegeElevation();
        }

        /// <summary>
        /// Fetches parent tenant for the given child tenant.
        /// </summary>
        /// <param name="childTenantId">Child Tenant Code</param>
        /// <returns>Parent Tenant Details</returns>
        public TenantDetails GetParentTenant(string childTenantId)
        {
            // Returns the active direct parent linked to childTenantId by an active mapping of the
            // subtenant relation type, or null when there is none.
            IDataReader dataReader = null;

            try
            {
                StringBuilder selectCondition = new StringBuilder();
                selectCondition.Append("select TD.* from TenantRelationMappings TRM inner join TenantDetails TD on TRM.TenantRelationMapping_ParentTenantID = TD.Tenant_Code and TD.Tenant_Status = 1");
                StringBuilder filterCondition = new StringBuilder(" TRM.TenantRelationMapping_ChildTenantID = @childTenantId and TRM.TenantRelationMapping_Status = 1 and TRM.TenantRelationMapping_TenantRelationTypeID=@TenantRelationMapping_TenantRelationTypeID");

                FetchQuery query = new FetchQuery(GetConnectionStringName())
                {
                    SelectCondition = selectCondition,
                    FilterCondition = filterCondition
                };

                // Add Tenant Parameters
                DbParameter parameter = query.CreateParameter();
                parameter.ParameterName = "@childTenantId";
                parameter.Value = childTenantId;
                query.AddParameter(parameter);

                parameter = query.CreateParameter();
                parameter.ParameterName = "@TenantRelationMapping_TenantRelationTypeID";
                // Restricts the match to the relation type held in subTenantRelationTypeId, so
                // links of any other type are not treated as parenthood here.
                parameter.Value = subTenantRelationTypeId;
                query.AddParameter(parameter);

                DBAccess dataManager = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();

                dataReader = dataManager.ExecuteReaderWithoutTenantContext(query);

                TenantDetails parentTenant = null;
                // Only the first row is read; with several qualifying mappings, the query has no
                // ORDER BY, so the parent returned depends on the database's row order.
                if (dataReader != null && dataReader.Read())
                {
                    parentTenant = GetTenantDetailsFromReader(dataReader);
                }
                return parentTenant;
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Fetches Parent Tenant Hierarchy for the Child Tenant passed.
        /// </summary>
        /// <param name="childTenantId">child tenant code</param>
        /// <returns>parent tenant hierarchy</returns>
        public TenantDetails GetParentTenantInHierarchy(string childTenantId)
        {
            // Returns the active ancestors of childTenantId as a chain linked through
            // ParentTenant, nearest first. The level-one parent is the returned object, and each
            // further ancestor hangs off the previous one. For example, C under B under A gives B
            // with B.ParentTenant = A; the result is null when there are no active ancestors.
            IDataReader dataReader = null;

            try
            {
                StringBuilder selectCondition = new StringBuilder();
                selectCondition.Append("select TD.* from TenantRelationExpanded TRE inner join TenantDetails TD on TRE.TenantRelationExpanded_ParentTenantId = TD.Tenant_Code and TD.Tenant_Status = 1");
                // Ascending level order makes the chain run from nearest to farthest. Inactive
                // ancestors are filtered out, so the next active ancestor is linked directly in
                // their place.
                StringBuilder filterCondition = new StringBuilder(" TRE.TenantRelationExpanded_ChildTenantId = @childTenantId and TRE.TenantRelationExpanded_Status = 1 order by TenantRelationExpanded_Level ");

                FetchQuery query = new FetchQuery(GetConnectionStringName())
                {
                    SelectCondition = selectCondition,
                    FilterCondition = filterCondition
                };

                DbParameter parameter = query.CreateParameter();
                parameter.ParameterName = "@childTenantId";
                parameter.Value = childTenantId;
                query.AddParameter(parameter);

                DBAccess dataManager = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();

                dataReader = dataManager.ExecuteReaderWithoutTenantContext(query);

                TenantDetails rootTenant = null;
                if (dataReader != null)
                {
                    TenantDetails node = new TenantDetails();

                    while (dataReader.Read())
                    {
                        TenantDetails tenant = GetTenantDetailsFromReader(dataReader);

                        // The first row becomes the returned head; each later row is appended at
                        // the tail, and node always points at the current tail.
                        if (rootTenant == null)
                        {
                            rootTenant = tenant;
                            node = rootTenant;
                        }
                        else
                        {
                            node.ParentTenant = tenant;
                            node = node.ParentTenant;
                        }
                    }
                }
                return rootTenant;
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Fetches all the parent tenants of the given child tenant.
        /// </summary>
        /// <param name="childTenantId">Child Tenant codes</param>
        /// <returns>Parent tenants</returns>
        public Dictionary<string, TenantDetails> GetAllParentTenants(string childTenantId)
        {
            // Returns every active ancestor of childTenantId at all levels from the expanded
            // table, keyed by tenant code. Unlike the other readers here it calls ExecuteReader
            // rather than a WithoutTenantContext variant and does not elevate privilege, so the
            // finally block has no elevation to clear.
            IDataReader dataReader = null;

            try
            {
                StringBuilder selectCondition = new StringBuilder();
                selectCondition.Append("select TD.* from TenantRelationExpanded TRE inner join TenantDetails TD on TRE.TenantRelationExpanded_ParentTenantId = TD.Tenant_Code and TD.Tenant_Status = 1");
                StringBuilder filterCondition = new StringBuilder(" TRE.TenantRelationExpanded_ChildTenantId = @childTenantId and TRE.TenantRelationExpanded_Status = 1 order by TenantRelationExpanded_Level");

                FetchQuery query = new FetchQuery(GetConnectionStringName())
                {
                    SelectCondition = selectCondition,
                    FilterCondition = filterCondition
                };

                DbParameter parameter = query.CreateParameter();
                parameter.ParameterName = "@childTenantId";
                parameter.Value = childTenantId;
                query.AddParameter(parameter);

                DBAccess dataManager = new DBAccess(GetConnectionStringName());

                dataReader = dataManager.ExecuteReader(query);
                Dictionary<string, TenantDetails> tenantDetails = new Dictionary<string, TenantDetails>();

                if (dataReader != null)
                {
                    while (dataReader.Read())
                    {
                        TenantDetails tenant = GetTenantDetailsFromReader(dataReader);

                        // The same ancestor can have more than one expanded row for this child;
                        // rows are ordered by level, so the one kept is the lowest level.
                        if (!tenantDetails.ContainsKey(tenant.TenantCode))
                        {
                            tenantDetails.Add(tenant.TenantCode, tenant);
                        }
                    }
                }
                return tenantDetails;
            }
            finally
            {
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
            }
        }

        #endregion Methods

        /// <summary>
        /// Creates the specified data create request.
        /// </summary>
        /// <param name="dataCreateRequest">The data create request.</param>
        /// <returns>tenantrlationMapping ID</returns>
        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            // Inserts one mapping row and returns its generated ID, which is also stored in the
            // entity's Identifier. Status is not in the column list, so the table supplies its
            // value. TenantRelationExpanded is not written here; ExpandTenantRelation builds those
            // rows from the returned ID.
            InsertQuery insertQuery = new InsertQuery(GetConnectionStringName());
            // The ROWLOCK hint and the OUTPUT clause sit in the column text so they end up between
            // the table name and VALUES in the INSERT. OUTPUT Inserted.TenantRelationMapping_ID
            // returns the new ID, which is read back by that column name below.
            insertQuery.Columns = new StringBuilder(" WITH (ROWLOCK) (TenantRelationMapping_ParentTenantID, TenantRelationMapping_ChildTenantID, TenantRelationMapping_TenantRelationTypeID, TenantRelationMapping_CreatedBy, TenantRelationMapping_CreatedOn) OUTPUT Inserted.TenantRelationMapping_ID ");
            insertQuery.Values = new StringBuilder(" (@parentTenantID, @childTenantID, @tenantRelationID, @createdBy, GETDATE()) ");

            insertQuery.PrimaryTableName = "TenantRelationMappings";

            // The cast throws InvalidCastException when the request's entity is not a
            // TenantRelationMapping.
            TenantRelationMapping tenantRelation = (TenantRelationMapping)dataCreateRequest.Entity;

            DbParameter parameter = null;
            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@parentTenantID";
            parameter.Value = tenantRelation.ParentTenantID;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@childTenantID";
            parameter.Value = tenantRelation.ChildTenantID;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@tenantRelationID";
            parameter.Value = tenantRelation.TenantRelationTypeID;
            insertQuery.AddParameter(parameter);

            parameter = insertQuery.CreateParameter();
            parameter.ParameterName = "@createdBy";
            parameter.Value = UserIdentity.UserId;
            insertQuery.AddParameter(parameter);
            DBAccess dataManager = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            // The returned ID is written onto the entity before elevation is cleared, so the
            // caller's object carries its new identifier.
            tenantRelation.Identifier = dataManager.InsertAndReturnGUIDWithOutTenantContext(insertQuery, "TenantRelationMapping_ID");
            Context.ClearPrivilegeElevation();
            return tenantRelation.Identifier;
        }

        /// <summary>
        /// Fetches the specified data fetch request.
        /// </summary>
        /// <param name="dataFetchRequest">The data fetch request.</param>
        /// <returns>The tenant relationmapping entity</returns>
        protected override TenantRelationMapping DoFetch(DataFetchRequest dataFetchRequest)
        {
            // Loads one mapping by the request's Identifier and returns null when the ID is
            // unknown or the mapping has been soft-deleted (Status 0).
            IDataReader idr = null;
            try
            {
                DBAccess dataManager = new DBAccess(GetConnectionStringName());

                StringBuilder selectCondition = new StringBuilder();
                selectCondition.Append("SELECT [TenantRelationMapping_ID],[TenantRelationMapping_ParentTenantID],[TenantRelationMapping_ChildTenantID],[TenantRelationMapping_TenantRelationTypeID]");
                selectCondition.Append(",[TenantRelationMapping_CreatedBy],[TenantRelationMapping_CreatedOn],[TenantRelationMapping_UpdatedBy],[TenantRelationMapping_UpdatedOn]");
                selectCondition.Append(",[TenantRelationMapping_Status] FROM TenantRelationMappings AS trm WITH (NOLOCK) ");

                StringBuilder filterCondition = new StringBuilder(" trm.TenantRelationMapping_ID=@mappingID AND trm.TenantRelationMapping_Status=1");

                FetchQuery query = new FetchQuery(GetConnectionStringName())
                {
                    SelectCondition = selectCondition,
                    FilterCondition = filterCondition
                };

                DbParameter parameter = query.CreateParameter();
                parameter.ParameterName = "@mappingID";
                parameter.Value = dataFetchRequest.Identifier;
                query.AddParameter(parameter);
                Context.ElevatePrivilege();
                idr = dataManager.ExecuteReaderWithoutTenantContext(query);
                TenantRelationMapping mapping = null;

                if (idr != null && idr.Read())
                {
                    // Values are read by position in the SELECT order above. ID and Identifier
                    // both receive the mapping ID, and the audit and status columns are selected
                    // but not copied.
                    mapping = new TenantRelationMapping
                    {
                        ID = idr[0].ToString(),
                        ParentTenantID = idr[1].ToString(),
                        ChildTenantID = idr[2].ToString(),
                        TenantRelationTypeID = idr[3].ToString(),
                        Identifier = idr[0].ToString()
                    };
                }

                return mapping;
            }
            finally
            {
                if (idr != null && !idr.IsClosed)
                {
                    idr.Close();
                }
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Searches the specified data search request.
        /// </summary>
        /// <param name="dataSearchRequest">The data search request.</param>
        /// <returns>List of tenant relationmapping</returns>
        protected override Dictionary<string, TenantRelationMapping> DoSearch(DataSearchRequest dataSearchRequest)
        {
            IDataReader idr = null;
            try
            {
                // Returns mappings keyed by mapping ID, filtered by the optional parent and child
                // codes in the search condition. Status is not filtered, so soft-deleted mappings
                // are included.
                StringBuilder queryBuilder = new StringBuilder();
                queryBuilder.Append("SELECT [TenantRelationMapping_ID],[TenantRelationMapping_ParentTenantID],[TenantRelationMapping_ChildTenantID],[TenantRelationMapping_TenantRelationTypeID],[TenantRelationMapping_CreatedBy],[TenantRelationMapping_CreatedOn],[TenantRelationMapping_UpdatedBy],[TenantRelationMapping_UpdatedOn],[TenantRelationMapping_Status] FROM TenantRelationMappings WITH (NOLOCK) ");
                FetchQuery query = new FetchQuery(GetConnectionStringName())
                {
                    SelectCondition = queryBuilder
                };
                DbParameter dataParameter;

                // queryBuilder is pointed at a new builder so the filter built next is not
                // appended to the SELECT builder the query already holds.
                queryBuilder = new StringBuilder();
                TenantRelationSearchCondition searchCriteria = (TenantRelationSearchCondition)dataSearchRequest.SearchCondition;
                // Each non-empty code adds one predicate and one parameter. For example, parent
                // "P" and child "C" give the parent predicate, then AND, then the child predicate;
                // with only the child set, the filter is just the child predicate and no leading
                // AND is written.
                if (!string.IsNullOrEmpty(searchCriteria.ParentTenantID))
                {
                    queryBuilder.Append(" TenantRelationMapping_ParentTenantID=@parentID ");
                    dataParameter = query.CreateParameter();
                    dataParameter.ParameterName = "@parentID";
                    dataParameter.Value = searchCriteria.ParentTenantID;
                    query.AddParameter(dataParameter);
                }
                if (!string.IsNullOrEmpty(searchCriteria.ChildTenantID))
                {
                    if (!string.IsNullOrEmpty(searchCriteria.ParentTenantID))
                    {
                        queryBuilder.Append(" AND ");
                    }
                    queryBuilder.Append(" TenantRelationMapping_ChildTenantID=@childID ");
                    dataParameter = query.CreateParameter();
                    dataParameter.ParameterName = "@childID";
                    dataParameter.Value = searchCriteria.ChildTenantID;
                    query.AddParameter(dataParameter);
                }
                // When both codes are empty no FilterCondition is set, so every mapping in the
                // table is returned.
                if (queryBuilder.Length > 0)
                {
                    query.FilterCondition = queryBuilder;
                }

                DBAccess dataManager = new DBAccess(GetConnectionStringName());
                Context.ElevatePrivilege();
                idr = dataManager.ExecuteReaderWithoutTenantContext(query);
                // mappingList stays null when the reader is null, while a query that matches
                // nothing returns an empty dictionary.
                Dictionary<string, TenantRelationMapping> mappingList = null;

                if (idr != null)
                {
                    mappingList = new Dictionary<string, TenantRelationMapping>();
                    while (idr.Read())
                    {
                        // Entries carry only the parent, child and type IDs; the mapping ID serves
                        // as the key and is not set on the entity itself.
                        mappingList.Add(idr[0].ToString(), new TenantRelationMapping
                        {
                            ParentTenantID = idr[1].ToString(),
                            ChildTenantID = idr[2].ToString(),
                            TenantRelationTypeID = idr[3].ToString()
                        });
                    }
                }

                return mappingList;
            }
            finally
            {
                if (idr != null && !idr.IsClosed)
                {
                    idr.Close();
                }
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Updates the specified data update request.
        /// </summary>
        /// <param name="dataUpdateRequest">The data update request.</param>
        protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
        {
            // Overwrites the parent, child and relation type of one mapping and stamps UpdatedBy
            // and UpdatedOn. Status is not touched, and TenantRelationExpanded rows already
            // written for this mapping are left as they were.
            StringBuilder updateQuery = new StringBuilder();
            updateQuery.Append("UPDATE TenantRelationMappings  SET TenantRelationMapping_ParentTenantID=@parentTenantID, TenantRelationMapping_ChildTenantID=@childTenantID, ");
            updateQuery.Append(" TenantRelationMapping_TenantRelationTypeID=@tenantRelationID, TenantRelationMapping_UpdatedBy=@updatedBy, TenantRelationMapping_UpdatedOn=GETDATE() ");

            UpdateQuery query = new UpdateQuery(GetConnectionStringName());
            query.Query = updateQuery;
            // The row is matched by the request's Identifier, bound below as @mappingId; the
            // entity's own ID property plays no part in the match.
            query.Condition = new StringBuilder(" TenantRelationMapping_ID=@mappingId ");

            // The cast throws InvalidCastException when the request's entity is not a
            // TenantRelationMapping.
            TenantRelationMapping tenantRelation = (TenantRelationMapping)dataUpdateRequest.Entity;

            DbParameter parameter = query.CreateParameter();
            parameter.ParameterName = "@mappingId";
            parameter.Value = dataUpdateRequest.Identifier;
            query.AddParameter(parameter);

            parameter = query.CreateParameter();
            parameter.ParameterName = "@parentTenantID";
            parameter.Value = tenantRelation.ParentTenantID;
            query.AddParameter(parameter);

            parameter = query.CreateParameter();
            parameter.ParameterName = "@childTenantID";
            parameter.Value = tenantRelation.ChildTenantID;
            query.AddParameter(parameter);

            parameter = query.CreateParameter();
            parameter.ParameterName = "@tenantRelationID";
            parameter.Value = tenantRelation.TenantRelationTypeID;
            query.AddParameter(parameter);

            parameter = query.CreateParameter();
            parameter.ParameterName = "@updatedBy";
            // UpdatedBy comes from the ambient UserIdentity, like CreatedBy on insert.
            parameter.Value = UserIdentity.UserId;
            query.AddParameter(parameter);

            DBAccess dataManager = new DBAccess(GetConnectionStringName());
            Context.ElevatePrivilege();
            dataManager.ExecuteNonQueryWithOutTenantContext(query);
            Context.ClearPrivilegeElevation();
        }

        /// <summary>
        /// Softs the delete.
        /// </summary>
        /// <param name="dataDeleteRequest">The data delete request.</param>
        protected override void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
        {
            // Marks the mapping inactive by setting Status to 0 instead of removing the row;
            // DeleteQuery serves only to carry the statement text and its condition. The row then
            // drops out of DoFetch and the status-filtered child queries, while its
            // TenantRelationExpanded rows keep their own Status.
            DeleteQuery query = new DeleteQuery(GetConnectionStringName())
            {
                Query = new StringBuilder("UPDATE TenantRelationMappings SET TenantRelationMapping_Status=0"),
                Condition = new StringBuilder("TenantRelationMapping_ID=@id")
            };

            DbParameter parameter = query.CreateParameter();
            parameter.ParameterName = "@id";
            parameter.Value = dataDeleteRequest.Identifier;
            query.AddParameter(parameter);

            DBAccess dataManager = new DBAccess(GetConnectionStringName());
            dataManager.ExecuteNonQueryWithOutTenantContext(query);
        }

        /// <summary>
        /// Deletes the specified data delete request.
        /// </summary>
        /// <param name="dataDeleteRequest">The data delete request.</param>
        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            // Removes the mapping row outright. Rows in TenantRelationExpanded tagged with this
            // mapping ID are not deleted here; DeleteTenantRelationExpanded removes those.
            DeleteQuery query = new DeleteQuery(GetConnectionStringName())
            {
                Query = new StringBuilder("DELETE FROM TenantRelationMappings "),
                Condition = new StringBuilder(" TenantRelationMapping_ID=@id")
            };

            DbParameter parameter = query.CreateParameter();
            parameter.ParameterName = "@id";
            parameter.Value = dataDeleteRequest.Identifier;
            query.AddParameter(parameter);

            Context.ElevatePrivilege();
            DBAccess dataManager = new DBAccess(GetConnectionStringName());
            dataManager.ExecuteNonQueryWithOutTenantContext(query);
            Context.ClearPrivilegeElevation();
        }
    }
}
