/*
 * Reads entity-privilege rows for one tenant, plus rows with no tenant, keeping only rows whose
 * Status is 1. Both public lookups build a parameterized text command against the database
 * resolved from a fixed connection string name. Each runs the command through a data reader and
 * turns every row into an EntityPrivilege with the shared reader mapper. The bulk lookup groups
 * results by entity id and then by row id. The single-entity lookup keys results by privilege id
 * and prefers tenant rows over shared ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using System.Globalization;
using NorbeVex.Library.Helpers;

namespace NorbeVex.SqlDAL.AccessControlManagement
{
    /// <summary>
    /// Entity Privilege Data Access Logic
    /// </summary>
    public class EntityPrivilegeDAL : IEntityPrivilegeDAL
    {
        /// <summary>
        /// Gets the connection string name.
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionStringName()
        {
            // Both lookups pass this fixed name to CelloDbFactory to resolve their database.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Get All Entity privileges
        /// </summary>
        /// <param name="entityIds">Entities</param>
        /// <param name="tenantId">tenant id</param>
        /// <returns>Entity Privileges</returns>
        public Dictionary<string, Dictionary<string, EntityPrivilege>> GetAllEntityPrivileges(string[] entityIds, string tenantId)
        {
            Dictionary<string, Dictionary<string, EntityPrivilege>> entiyPriMapping = new Dictionary<string, Dictionary<string, EntityPrivilege>>();
            StringBuilder strBldSQL = new StringBuilder();
            // One placeholder per entity id, so the ids are bound as parameters instead of being
            // written into the SQL text.
            string[] entityIdParams = new string[entityIds.Length];
            for (int index = 0; index < entityIds.Length; index++)
            {
                // For example, three ids give @entityId0, @entityId1 and @entityId2.
                entityIdParams[index] = "@entityId" + index.ToString(CultureInfo.InvariantCulture);
            }
            // An empty id array makes the clause "IN (NULL)", which matches no row, so the method
            // returns an empty dictionary. Rows with a null tenant are shared rows and are
            // returned alongside the tenant's own rows.
            strBldSQL.AppendFormat("Select * from EntityPrivileges where EntityId IN ({0}) and (EntityPrivileges_TenantId=@tenantId OR EntityPrivileges_TenantId IS NULL) AND Status=1 ", entityIdParams.Length > 0 ? string.Join(",", entityIdParams) : "NULL");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand dbcmdGetRecord = database.DbProviderFactory.CreateCommand();
            dbcmdGetRecord.CommandText = strBldSQL.ToString();
            dbcmdGetRecord.CommandType = CommandType.Text;
            for (int index = 0; index < entityIdParams.Length; index++)
            {
                // Values are bound at the same index as their placeholders. A null entity id is
                // bound as an empty string.
                DbHelper.AddNullableParameter(entityIdParams[index], entityIds[index] ?? string.Empty, database, dbcmdGetRecord);
            }
            DbHelper.AddNullableParameter("@tenantId", tenantId, database, dbcmdGetRecord);

            // The reader is disposed once the loop ends, including when an exception is thrown.
            using (IDataReader reader = database.ExecuteReader(dbcmdGetRecord))
            {
                while (reader.Read())
                {
                    EntityPrivilege entityPrivilege = new EntityPrivilege();
                    entityPrivilege = GetEntityPrivilegeDetailsFromReader(reader);
                    string entityId = entityPrivilege.EntityId;
                    // The inner dictionary for an entity is created on the first row read for that
                    // entity.
                    if (!entiyPriMapping.ContainsKey(entityId))
                    {
                        entiyPriMapping.Add(entityId, new Dictionary<string, EntityPrivilege>());
                    }

                    // A repeated row id keeps the first row read. There is no tenant preference
                    // here, so a tenant row and a shared row for the same privilege both appear
                    // under their own row ids.
                    if (!entiyPriMapping[entityId].ContainsKey(entityPrivilege.Id))
                    {
                        entiyPriMapping[entityId].Add(entityPrivilege.Id, entityPrivilege);
                    }
                }
            }
            return entiyPriMapping;
        }

        /// <summary>
        /// Gets all entity privilege dic.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, EntityPrivilege> GetEntityPrivileges(string entityId, string tenantId)
        {
            Dictionary<string, EntityPrivilege> entityPrivileges = new Dictionary<string, EntityPrivilege>();
            StringBuilder strBldSQL = new StringBuilder();

            // This uses the same tenant and Status filter as the bulk lookup, applied to a single
            // entity.
            strBldSQL.Append("Select * from EntityPrivileges where EntityId = @entityId and Status=1 AND (EntityPrivileges_TenantId=@tenantId OR EntityPrivileges_TenantId IS NULL)");

            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            DbCommand dbcmdGetRecord = database.DbProviderFactory.CreateCommand();
            dbcmdGetRecord.CommandText = strBldSQL.ToString();
            dbcmdGetRecord.CommandType = CommandType.Text;
            DbHelper.AddNullableParameter("@entityId", entityId, database, dbcmdGetRecord);
            DbHelper.AddNullableParameter("@tenantId", tenantId, database, dbcmdGetRecord);
            using (IDataReader reader = database.ExecuteReader(dbcmdGetRecord))
            {
                while (reader.Read())
                {
                    EntityPrivilege entityPrivilege = new EntityPrivilege();
                    entityPrivilege = GetEntityPrivilegeDetailsFromReader(reader);
                    // Rows without an id are skipped. Unlike the bulk lookup, this map is keyed by
                    // PrivilegeId; when a tenant rule and a shared rule carry the same PrivilegeId,
                    // the tenant rule is kept.
                    if (!string.IsNullOrEmpty(entityPrivilege.Id))
                    {
                        // Which row wins depends on read order. A shared row that arrives after a
                        // tenant row is dropped because its key exists and its tenant id is
                        // DBNull. When two tenant rows share a PrivilegeId, the later one
                        // overwrites the earlier one.
                        if (!entityPrivileges.ContainsKey(entityPrivilege.PrivilegeId) || !(reader["EntityPrivileges_TenantId"] is DBNull))
                        {
                            entityPrivileges[entityPrivilege.PrivilegeId] = entityPrivilege;
                        }
                    }
                }
            }

            // An entity with no matching rows yields an empty dictionary.
            return entityPrivileges;
        }

        /// <summary>
        /// Gets the entity privilege details from reader.
        /// </summary>
        /// <param name="entityPrivilegeReader">The entity privilege reader.</param>
        /// <returns>Entity Privilege</returns>
        private static EntityPrivilege GetEntityPrivilegeDetailsFromReader(IDataReader entityPrivilegeReader)
        {
            // A null reader is reported as an ArgumentException before any column is read.
            if (entityPrivilegeReader == null) throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "DataReader is Null or Empty."));

            // DBNull.ToString() returns an empty string, so null text columns become empty strings
            // rather than null.
            var entityPrivilege = new EntityPrivilege()
            {
                Id = entityPrivilegeReader["EntityPrivilegesID"].ToString(),
                EntityId = entityPrivilegeReader["EntityID"].ToString(),
                PrivilegeId = entityPrivilegeReader["PrivilegeID"].ToString(),
                CreatedBy = entityPrivilegeReader["AddedBy"].ToString()
            };

            // A null date column reads as empty text, so CreatedOn keeps its default value instead
            // of being converted.
            if (!string.IsNullOrEmpty(entityPrivilegeReader["AddedOn"].ToString()))
            {
                entityPrivilege.CreatedOn = Convert.ToDateTime(entityPrivilegeReader["AddedOn"]);
            }

            entityPrivilege.UpdatedBy = entityPrivilegeReader["EditedBy"].ToString();

            if (!string.IsNullOrEmpty(entityPrivilegeReader["EditedOn"].ToString()))
            {
                entityPrivilege.UpdatedOn = Convert.ToDateTime(entityPrivilegeReader["EditedOn"]);
            }

            // Both queries filter on Status=1, so for the rows they pass in this conversion yields
            // true.
            entityPrivilege.Status = Convert.ToBoolean(entityPrivilegeReader["Status"]);

            return entityPrivilege;
        }
    }
}
