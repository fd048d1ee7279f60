/*
 * Data access for virtual entities on a SQL Server–style database (getdate, newid, OUTPUT,
 * ROW_NUMBER). It registers entity definitions, their privilege links and a fixed extension-column
 * layout, and it retires them by setting status columns to false. The only hard deletes are the
 * column metadata and column details. It overrides the generic entity DAL's create, update, fetch,
 * search and soft-delete hooks for VirtualEntity rows. It also reads display values for entity
 * records from extension tables or base tables named in EntityMetaData. Each public method builds
 * its own database object and command, and no state is kept between calls, so nothing in the code
 * makes callers use a set order.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

using NorbeVex.DAL;
using NorbeVex.Library;
using NorbeVex.Model;
using NorbeVex.Model.DataManagement;
using NorbeVex.DAL.VirtualEntityManagement;
using NorbeVex.Model.VirtualEntityManagement;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using System.Data.Common;

namespace NorbeVex.SqlDAL.VirtualEntityManagement
{
    /// <summary>
    /// There are no instance fields, so instances hold no state. The IVirtualEntityDAL methods and
    /// the Do* overrides each resolve a connection name, bind named parameters and run one command,
    /// or one command per item in the privilege loops.
    /// </summary>
    public class VirtualEntityDAL : EntityDAL<VirtualEntity>, IVirtualEntityDAL
    {
        /// <summary>
        /// This fixed name serves every definition, privilege and VirtualEntity table in this
        /// class. The EntityMetaData overload at the end is used instead when a query targets a
        /// table named by an entity definition, because those tables can live behind a different
        /// connection.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Turns a possibly dotted sort column into a bracket-quoted identifier, because ORDER BY
        /// cannot take a parameter. For example, "dbo.VirtualEntity_CreatedOn" becomes
        /// "[dbo].[VirtualEntity_CreatedOn]". A null input throws at Split, so DoSearch substitutes
        /// a default before calling.
        /// </summary>
        private static string QuoteSortColumn(string sortString)
        {
            // The split on '.' runs before any bracket handling, so every dot separates parts,
            // including a dot written inside brackets. Parts are trimmed one by one, so " a . b "
            // becomes "[a].[b]".
            string[] parts = sortString.Split('.');
            for (int index = 0; index < parts.Length; index++)
            {
                string part = parts[index].Trim();
                // A part that is already bracketed is unwrapped first, and its escaped "]]" is
                // collapsed back to "]". Step 38 then escapes it once more instead of twice.
                // Trace: "[a]]b]" becomes "a]]b", then "a]b", and step 38 returns "[a]]b]".
                if (part.Length >= 2 && part.StartsWith("[", StringComparison.Ordinal) && part.EndsWith("]", StringComparison.Ordinal))
                {
                    part = part.Substring(1, part.Length - 2).Replace("]]", "]");
                }
                // Every part leaves here bracketed, with each inner ']' doubled, so a part cannot
                // close the identifier early. "x]y" gives "[x]]y]". An empty part, as in "a..b",
                // gives "[]".
                parts[index] = "[" + part.Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

        /// <summary>
        /// Maps one row from DoSearch's result set by column name. A DBNull column turns into an
        /// empty string through ToString. The entity id goes to the constructor, while TenantId and
        /// Identifier are assigned afterwards.
        /// </summary>
        private static VirtualEntity GetVirtualEntityFromReader(IDataReader dataReader)
        {
            VirtualEntity virtualEntity = new VirtualEntity(dataReader["VirtualEntity_EntityId"].ToString())
            {
                TenantId = dataReader["VirtualEntity_TenantId"].ToString()
            };
            virtualEntity.Identifier = dataReader["VirtualEntity_Id"].ToString();
            return virtualEntity;
        }

        /// <summary>
        /// Saves the virtual entity.
        /// </summary>
        /// <param name="metadata">Entity meta data.</param>
        /// <param name="featureId">Feature identifier.</param>
        public void SaveVirtualEntity(EntityMetaData metadata, string featureId)
        {
            // The database object is created per call and shares no connection or transaction with
            // SaveVirtualEntityFeaturePrivilege or the privilege savers. The Entity row written
            // here therefore stays even if a later call in the same workflow fails.
            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand;
            DbParameter dbParameter;
            StringBuilder strSql = new StringBuilder();

            // The column list and the VALUES list are matched by position. Entity_CreatedOn takes
            // getdate() from the server clock and needs no parameter, so inserting or reordering a
            // column means editing both lists together.
            strSql.Append("INSERT INTO Entity (Entity_Name,Entity_Id,Entity_SchemaTableName,Entity_ExtendedSchemaTableName,Entity_PrimaryKeyName,Entity_CreatedOn,Entity_CreatedBy,Entity_Status,");
            strSql.Append("Entity_IsTenantBasedExtn,Entity_IsExtendable,Entity_ExtnSchemaTableConnectionName,Entity_SchemaTableConnectionStringName,Entity_TenantId,Entity_DisplayColumnName,Entity_TenantIdColumnName)");
            strSql.Append(" Values(@Name,@Id,@SchemaTableName,@ExtendedSchemaTableName,@PrimaryKeyName,getdate(),@CreatedBy,@Status,@IsTenantBased,@IsExtendible,@ExtnConnName,@EntityConnName,@TenantId,@DisplayColumnName,@TenantIdColumnName)");

            dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Name";
            dbParameter.Value = metadata.EntityName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Id";
            dbParameter.Value = metadata.EntityIdentifier;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@SchemaTableName";
            dbParameter.Value = metadata.SchemaTableName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@ExtendedSchemaTableName";
            dbParameter.Value = metadata.ExtendedSchemaTableName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@PrimaryKeyName";
            dbParameter.Value = metadata.PrimaryKeyName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@CreatedBy";
            // The creator comes from the current UserIdentity.UserId at call time and not from the
            // metadata, so the same metadata saved by two users records two different creators.
            dbParameter.Value = UserIdentity.UserId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            // A new definition always starts active. RemoveVirtualEntity later sets Entity_Status
            // to false instead of deleting the row, and CheckVirtualEntityExist ignores this
            // column.
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@IsTenantBased";
            dbParameter.Value = metadata.IsTenantBasedExtension;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@IsExtendible";
            dbParameter.Value = metadata.IsExtensible;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@ExtnConnName";
            dbParameter.Value = metadata.ExtnSchemaTableConnectionName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityConnName";
            // Only null becomes DBNull here, because ADO.NET sends SQL NULL only for DBNull.Value.
            // An empty string is stored as an empty string.
            // GetConnectionStringName(EntityMetaData) treats null and empty the same way and falls
            // back to the application connection.
            dbParameter.Value = metadata.EntitySchemaTableConnectionStringName == null ? (object)DBNull.Value : metadata.EntitySchemaTableConnectionStringName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = metadata.TenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@DisplayColumnName";
            // Here both null and empty are stored as NULL, matching the IsNullOrEmpty checks in
            // GetVirtualEntityData, GetEntityData and the two search methods, which choose the
            // display-column branch only when a name is present.
            dbParameter.Value = string.IsNullOrEmpty(metadata.DisplayColumnName) ? (object)DBNull.Value : metadata.DisplayColumnName;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantIdColumnName";
            dbParameter.Value = string.IsNullOrEmpty(metadata.TenantIdColumnName) ? (object)DBNull.Value : metadata.TenantIdColumnName;
            dbCommand.Parameters.Add(dbParameter);
            // Runs the single INSERT and ignores the affected-row count. Any provider exception,
            // such as a duplicate key if the table enforces one, propagates to the caller
            // unchanged.
            virtualEntity.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Saves the virtual entity feature privilege.
        /// </summary>
        /// <param name="metadata">Entity meta data.</param>
        /// <param name="featureId">Feature identifier.</param>
        public void SaveVirtualEntityFeaturePrivilege(EntityMetaData metadata, string featureId)
        {
            // Writes one EntityFeaturePrivilege row tying featureId to the entity.
            // DeleteEntityFeaturePrivilege later sets its status to false, matching on the same
            // entity id and tenant id taken from the metadata here.
            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand;
            DbParameter dbParameter;
            StringBuilder strSql = new StringBuilder();

            // CreatedOn again comes from getdate() on the server. Status is bound as true below,
            // so every new link is active until a soft delete.
            strSql.Append("INSERT INTO EntityFeaturePrivilege (EntityFeaturePrivilege_FeatureCode,EntityFeaturePrivilege_EntityId,EntityFeaturePrivilege_CreatedOn,EntityFeaturePrivilege_CreatedBy,EntityFeaturePrivilege_Status,EntityFeaturePrivilege_TenantId)");
            strSql.Append(" Values(@FeatureCode,@EntityId,getdate(),@CreatedBy,@Status,@TenantId)");

            dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@FeatureCode";
            dbParameter.Value = featureId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityId";
            dbParameter.Value = metadata.EntityIdentifier;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@CreatedBy";
            dbParameter.Value = UserIdentity.UserId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            // The tenant comes from metadata.TenantId. A later DeleteEntityFeaturePrivilege call
            // must pass this exact tenant id, or its update matches no row.
            dbParameter.Value = metadata.TenantId;
            dbCommand.Parameters.Add(dbParameter);
            virtualEntity.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Inserts one FeaturePrivileges row per privilege, each through its own ExecuteNonQuery,
        /// with no transaction in this method. If the third of five inserts throws, the first two
        /// rows remain. An empty list runs no command. A null list throws at the foreach.
        /// </summary>
        public void SaveFeaturePrivilege(List<Privilege> privileges, string featureCode)
        {
            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            foreach (Privilege privilege in privileges)
            {
                DbCommand dbCommand;
                DbParameter dbParameter;
                StringBuilder strSql = new StringBuilder();
                strSql = new StringBuilder();
                // The INSERT text is rebuilt for every privilege. Only the parameter values differ
                // between iterations, and each command gets fresh parameter objects.
                strSql.Append("INSERT INTO FeaturePrivileges (FeaturePrivileges_FeatureCode,FeaturePrivileges_PrivilegeCode,FeaturePrivileges_CreatedOn,FeaturePrivileges_CreatedBy,FeaturePrivileges_Status,FeaturePrivileges_TenantId)");
                strSql.Append(" Values(@FeatureCode,@PrivilegeID,getdate(),@CreatedBy,@Status,@TenantId)");

                dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = strSql.ToString();
                dbCommand.CommandType = CommandType.Text;

                dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@FeatureCode";
                dbParameter.Value = featureCode;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@PrivilegeID";
                // The privilege's Id is stored in the PrivilegeCode column, so this table is keyed
                // by privilege ids, not by the prefix-plus-entity codes DeleteFeaturePrivilege
                // looks for.
                dbParameter.Value = privilege.Id;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@CreatedBy";
                dbParameter.Value = UserIdentity.UserId;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@Status";
                dbParameter.Value = true;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@TenantId";
                // The tenant is read from each privilege rather than from a method argument. One
                // call can therefore write rows for several tenants if the list mixes them.
                dbParameter.Value = privilege.TenantId;
                dbCommand.Parameters.Add(dbParameter);
                virtualEntity.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Same per-item loop as SaveFeaturePrivilege, with the same partial-write behaviour on
        /// failure, but it targets EntityPrivileges. That table uses unprefixed column names
        /// (EntityID, PrivilegeID, AddedOn, AddedBy, Status), and only its tenant column carries
        /// the table prefix.
        /// </summary>
        public void SaveVirtualEntityPrivilege(List<Privilege> privileges, string entityIdentifier)
        {
            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            foreach (Privilege privilege in privileges)
            {
                DbCommand dbCommand;
                DbParameter dbParameter;
                StringBuilder strSql = new StringBuilder();
                strSql = new StringBuilder();
                strSql.Append("INSERT INTO EntityPrivileges (EntityID,PrivilegeID,AddedOn,AddedBy,Status,EntityPrivileges_TenantId)");
                strSql.Append(" Values(@EntityID,@PrivilegeID,getdate(),@AddedBy,@Status,@TenantId)");

                dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
                dbCommand.CommandText = strSql.ToString();
                dbCommand.CommandType = CommandType.Text;

                dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@EntityID";
                // Every row in the loop gets the same entity identifier.
                // DeleteVirtualEntityPrivilege later deactivates all of them together by this id
                // and tenant.
                dbParameter.Value = entityIdentifier;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@PrivilegeID";
                dbParameter.Value = privilege.Id;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@AddedBy";
                dbParameter.Value = UserIdentity.UserId;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@Status";
                dbParameter.Value = true;
                dbCommand.Parameters.Add(dbParameter);

                dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@TenantId";
                dbParameter.Value = privilege.TenantId;
                dbCommand.Parameters.Add(dbParameter);
                virtualEntity.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Deletes the virtual entity column details.
        /// </summary>
        /// <param name="entityId">Entity Id.</param>
        public void DeleteVirtualEntityColumnDetails(string entityId)
        {
            StringBuilder strSql = new StringBuilder();
            // This is a physical DELETE with no tenant filter, so column-detail rows for this
            // entity id are removed for every tenant. The parameter named @EntityName carries the
            // entity id. These are the detail rows SaveMetaDataAndColumnDetails inserts.
            strSql.Append("Delete from EntityExtnColumnDetails where EntityExtnColumnDetails_EntityId =@EntityName");

            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityId;
            dbCommand.Parameters.Add(dbParameter);

            virtualEntity.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes the virtual entity column meta data.
        /// </summary>
        /// <param name="entityId">Entity Id.</param>
        public void DeleteVirtualEntityColumnMetaData(string entityId)
        {
            StringBuilder strSql = new StringBuilder();
            // Removes the metadata rows by entity id, again across all tenants. Detail rows store
            // these metadata ids in ColumnMetadataId, so running DeleteVirtualEntityColumnDetails
            // first leaves no detail row pointing at a deleted metadata row.
            strSql.Append("Delete from EntityExtnColumnMetadata where EntityExtnColumnMetadata_EntityId =@EntityName");
            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityId;
            dbCommand.Parameters.Add(dbParameter);

            virtualEntity.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes the feature privilege.
        /// </summary>
        /// <param name="entityId">Entity Id.</param>
        /// <param name="tenantId">Tenant Id.</param>
        public void DeleteFeaturePrivilege(string entityId, string tenantId)
        {
            StringBuilder strSql = new StringBuilder();
            // Soft-deletes feature-privilege rows by privilege code rather than by feature. The
            // entity id takes part only as the suffix of the four codes bound below, and rows are
            // limited to the given tenant.
            strSql.Append("Update FeaturePrivileges set FeaturePrivileges_Status=@Status");
            strSql.Append(" where FeaturePrivileges_PrivilegeCode in (@AddPrivilege,@EditPrivilege,@ViewPrivilege,@DeletePrivilege) and FeaturePrivileges_TenantId =@TenantId");

            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = false;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@AddPrivilege";
            // Each code is a prefix constant joined to the entity id, for example AddPrefix + "E1"
            // for entity "E1". A row matches only when its PrivilegeCode equals that string
            // exactly. If no code matches, the update affects zero rows and raises no error.
            dbParameter.Value = EntityPrivilegePrefix.AddPrefix + entityId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EditPrivilege";
            dbParameter.Value = EntityPrivilegePrefix.EditPrefix + entityId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@ViewPrivilege";
            dbParameter.Value = EntityPrivilegePrefix.ViewPrefix + entityId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@DeletePrivilege";
            dbParameter.Value = EntityPrivilegePrefix.DeletePrefix + entityId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            virtualEntity.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes the virtual entity privilege.
        /// </summary>
        /// <param name="entityId">Entity Id.</param>
        /// <param name="tenantId">Tenant Id.</param>
        public void DeleteVirtualEntityPrivilege(string entityId, string tenantId)
        {
            StringBuilder strSql = new StringBuilder();
            // Deactivates every EntityPrivileges row for the entity and tenant, which covers the
            // rows SaveVirtualEntityPrivilege inserted. The rows stay in the table with Status
            // false.
            strSql.Append("Update EntityPrivileges set Status=@Status where EntityId =@EntityName and EntityPrivileges_TenantId =@TenantId");

            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = false;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            virtualEntity.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Soft-deletes Privileges rows whose id is in the list, within one tenant. Because the
        /// list length varies, one named placeholder is generated per id instead of passing the
        /// array as a single parameter. A null array throws at the first Length check.
        /// </summary>
        public void DeletePrivilege(string tenantId, string[] privilegeIds)
        {
            StringBuilder sbPrivilegeIds = new StringBuilder();
            for (int index = 0; index < privilegeIds.Length; index++)
            {
                if (index > 0)
                {
                    sbPrivilegeIds.Append(",");
                }
                // Placeholders are numbered from zero in invariant culture so the digits are
                // always ASCII. For three ids the list reads
                // "@PrivilegeId0,@PrivilegeId1,@PrivilegeId2".
                sbPrivilegeIds.Append("@PrivilegeId" + index.ToString(CultureInfo.InvariantCulture));
            }
            if (privilegeIds.Length == 0)
            {
                // SQL rejects an empty IN (), so with no ids a literal is written into the list to
                // keep the statement valid. The tenant filter still applies.
                sbPrivilegeIds.Append("''");
            }

            StringBuilder strSql = new StringBuilder();
            strSql.Append("Update Privileges set Privilege_Status=@Privilege_Status where Privilege_ID in ("
                +sbPrivilegeIds.ToString()+") ");
            strSql.Append("and Privilege_TenantId=@TenantId");
            
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter;

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Privilege_Status";
            dbParameter.Value = false;
            dbCommand.Parameters.Add(dbParameter);

            // Parameter names are produced with the same prefix, index and culture as the
            // placeholders at 413. If either side changed alone, a placeholder would be left
            // without a declared parameter and the command would fail.
            for (int index = 0; index < privilegeIds.Length; index++)
            {
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@PrivilegeId" + index.ToString(CultureInfo.InvariantCulture);
                // A null id is sent as an empty string rather than as a null Value. This keeps
                // every parameter bound and gives each placeholder a concrete value.
                dbParameter.Value = privilegeIds[index] ?? string.Empty;
                dbCommand.Parameters.Add(dbParameter);
            }
            
            db.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes the entity feature privilege.
        /// </summary>
        /// <param name="entityId">Entity Id.</param>
        /// <param name="tenantId">Tenant Id.</param>
        public void DeleteEntityFeaturePrivilege(string entityId, string tenantId)
        {
            StringBuilder strSql = new StringBuilder();
            // Deactivates the EntityFeaturePrivilege link written by
            // SaveVirtualEntityFeaturePrivilege. It matches on the entity id and the tenant, and
            // parameter order here does not matter because the names are bound.
            strSql.Append("Update EntityFeaturePrivilege set EntityFeaturePrivilege_Status=@Status where EntityFeaturePrivilege_EntityId=@EntityName and EntityFeaturePrivilege_TenantId=@TenantId");

            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = false;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            virtualEntity.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Removes the virtual entity.
        /// </summary>
        /// <param name="entityId">Entity Id.</param>
        /// <param name="tenantId">Tenant Id.</param>
        public void RemoveVirtualEntity(string entityId, string tenantId)
        {
            StringBuilder strSql = new StringBuilder();
            // Soft-deletes the Entity definition row. The equality test on Entity_TenantId never
            // matches a row whose tenant is NULL, so a shared row that CheckVirtualEntityExist
            // accepts for every tenant is left active by this call.
            strSql.Append("Update Entity set Entity_Status=@Status where Entity_ID =@EntityName and Entity_TenantId =@TenantId");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = false;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            db.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes the virtual entity fields.
        /// </summary>
        /// <param name="entityId">Entity Id.</param>
        /// <param name="tenantId">Tenant Id.</param>
        public void DeleteVirtualEntityFields(string entityId, string tenantId)
        {
            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            StringBuilder strSql = new StringBuilder();
            // Deactivates every EntityFields row of the entity for the tenant. Like the other
            // status updates, it succeeds quietly when nothing matches.
            strSql.Append("Update EntityFields set EntityFields_Status=@Status where EntityFields_EntityId = @EntityName and EntityFields_TenantId = @TenantId");

            DbCommand dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = false;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            virtualEntity.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes the virtual entity data values.
        /// </summary>
        /// <param name="entityId">Entity Id.</param>
        /// <param name="tenantId">Tenant Id.</param>
        public void DeleteVirtualEntityDataValues(string entityId, string tenantId)
        {
            StringBuilder strSql = new StringBuilder();
            // Deactivates the stored extension values in VirtualEntityExtn. These are the rows
            // GetVirtualEntityData and SearchVirtualEntityData read, and both methods filter on
            // _Status = true, so the values disappear from lookups after this call.
            strSql.Append("Update VirtualEntityExtn set VirtualEntityExtn_Status=@Status where VirtualEntityExtn_EntityId =@EntityName and VirtualEntityExtn_TenantId =@TenantId");

            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = false;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            virtualEntity.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes the virtual entity data.
        /// </summary>
        /// <param name="entityId">Entity Id.</param>
        /// <param name="tenantId">Tenant Id.</param>
        public void DeleteVirtualEntityData(string entityId, string tenantId)
        {
            StringBuilder strSql = new StringBuilder();
            // Deactivates every VirtualEntity record of the entity for the tenant in one
            // statement. DoSoftDelete does the same for a single record by its id.
            strSql.Append("Update VirtualEntity set VirtualEntity_Status=@Status where VirtualEntity_EntityId =@EntityName and VirtualEntity_TenantId =@TenantId");

            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = false;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            virtualEntity.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Checks the virtual entity exist.
        /// </summary>
        /// <param name="entityId">Entity Id.</param>
        /// <param name="tenantId">Tenant Id.</param>
        /// <returns>True if exist.</returns>
        public bool CheckVirtualEntityExist(string entityId, string tenantId)
        {
            // Counts definition rows where both the tenant-based and extendable flags are true,
            // and the tenant is NULL or equal to the given one. There is no Entity_Status filter,
            // so a definition removed by RemoveVirtualEntity still counts. For example, a row with
            // tenant NULL returns true for any tenantId.
            string strSql = "SELECT count (Entity_ID) FROM Entity  WHERE Entity_ID=@EntityName and Entity_IsTenantBasedExtn=@IsTenantBaseStatus and Entity_IsExtendable=@IsExtendableStatus and (Entity_TenantId IS NULL OR Entity_TenantId=@TenantId)";

            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@IsTenantBaseStatus";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@IsExtendableStatus";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            // COUNT always yields exactly one row, so the scalar is never null. Convert.ToInt32
            // turns it into an int, and any count above zero means true.
            return Convert.ToInt32(virtualEntity.ExecuteScalar(dbCommand), CultureInfo.InvariantCulture) > 0;
        }

        /// <summary>
        /// Checks the virtual entity dependency.
        /// </summary>
        /// <param name="entityName">Entity Name.</param>
        /// <param name="tenantId">Tenant Id.</param>
        /// <returns>True if exist.</returns>
        public bool CheckVirtualEntityDependency(string entityName, string tenantId)
        {
            // Reports whether any data view still uses the entity. It counts fields of data views
            // whose main entity is entityName and whose ExtendedTenantCode equals the tenant, and
            // returns true for one or more.
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());

            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT count(DVF.DataViewField_FieldID) FROM DataViewFields DVF inner join DataView DV on DV.DataView_ID = DVF.DataViewField_DataViewID  ");
            strSql.Append("WHERE DataViewField_ExtendedTenantCode =@TenantId and DV.DataView_MainEntity=@EntityName");

            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = entityName;
            dbCommand.Parameters.Add(dbParameter);

            return Convert.ToInt32(db.ExecuteScalar(dbCommand), CultureInfo.InvariantCulture) > 0;
        }

        /// <summary>
        /// Saves the meta data and column details.
        /// </summary>
        /// <param name="entityId">Entity Id.</param>
        public void SaveMetaDataAndColumnDetails(string entityId)
        {
            StringBuilder strSql = new StringBuilder();
            // Builds one batch that creates the whole extension-column layout for an entity in a
            // single round-trip. The seven GUIDs are generated on the server with newid() before
            // any INSERT, so the detail rows can reuse them directly.
            strSql.Append("DECLARE @id1 uniqueidentifier,@id2 uniqueidentifier, @id3 uniqueidentifier, @id4 uniqueidentifier, @id5 uniqueidentifier, @id6 uniqueidentifier,@id7 uniqueidentifier ");
            strSql.Append("set @id1=newid() ");
            strSql.Append("set @id2=newid() ");
            strSql.Append("set @id3=newid() ");
            strSql.Append("set @id4=newid() ");
            strSql.Append("set @id5=newid() ");
            strSql.Append("set @id6=newid() ");
            strSql.Append("set @id7=newid() ");
            strSql.Append("DECLARE @entityIdentifier varchar(200) ");
            // The entity id is copied into a local varchar(200). SQL Server silently truncates a
            // longer value on SET, so at most its first 200 characters are written into both
            // tables.
            strSql.Append("SET @entityIdentifier = @EntityId ");

            // The user id is read once here and bound once as @CreatedBy. All 47 rows in the batch
            // therefore share one creator value.
            string createdBy = UserIdentity.UserId;

            // Inserts seven metadata rows, each with its own fixed DataFieldType_ID literal and a
            // generated id. All are active and have NULL update columns. Five of them carry
            // NoOfColumn 5 and Dimension '0'.
            strSql.Append("INSERT [EntityExtnColumnMetadata] ([EntityExtnColumnMetadata_Id], [EntityExtnColumnMetadata_EntityId], [DataFieldType_ID], [EntityExtnColumnMetadata_NoOfColumn], [EntityExtnColumnMetadata_Dimension], [EntityExtnColumnMetadata_CreatedBy], [EntityExtnColumnMetadata_CreatedOn], [EntityExtnColumnMetadata_UpdatedBy], [EntityExtnColumnMetadata_UpdatedOn], [EntityExtnColumnMetadata_Status]) VALUES (@id1, @entityIdentifier, N'0cb87b97-1064-4bd5-9446-19f63cb44913', 5, N'0', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnMetadata] ([EntityExtnColumnMetadata_Id], [EntityExtnColumnMetadata_EntityId], [DataFieldType_ID], [EntityExtnColumnMetadata_NoOfColumn], [EntityExtnColumnMetadata_Dimension], [EntityExtnColumnMetadata_CreatedBy], [EntityExtnColumnMetadata_CreatedOn], [EntityExtnColumnMetadata_UpdatedBy], [EntityExtnColumnMetadata_UpdatedOn], [EntityExtnColumnMetadata_Status]) VALUES (@id2, @entityIdentifier, N'904da674-2436-43c3-be5e-422b46d73c84', 5, N'0', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnMetadata] ([EntityExtnColumnMetadata_Id], [EntityExtnColumnMetadata_EntityId], [DataFieldType_ID], [EntityExtnColumnMetadata_NoOfColumn], [EntityExtnColumnMetadata_Dimension], [EntityExtnColumnMetadata_CreatedBy], [EntityExtnColumnMetadata_CreatedOn], [EntityExtnColumnMetadata_UpdatedBy], [EntityExtnColumnMetadata_UpdatedOn], [EntityExtnColumnMetadata_Status]) VALUES (@id3, @entityIdentifier, N'0419e788-0182-4f85-a91c-5b13fc71de85', 5, N'0', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            // This fourth metadata row differs from the others. It has NoOfColumn 10 and Dimension
            // 'Max', and ten detail rows (Column16 to Column25) reference its id below.
            strSql.Append("INSERT [EntityExtnColumnMetadata] ([EntityExtnColumnMetadata_Id], [EntityExtnColumnMetadata_EntityId], [DataFieldType_ID], [EntityExtnColumnMetadata_NoOfColumn], [EntityExtnColumnMetadata_Dimension], [EntityExtnColumnMetadata_CreatedBy], [EntityExtnColumnMetadata_CreatedOn], [EntityExtnColumnMetadata_UpdatedBy], [EntityExtnColumnMetadata_UpdatedOn], [EntityExtnColumnMetadata_Status]) VALUES (@id4, @entityIdentifier, N'0886b5c3-ac29-495b-891f-a3518080f119', 10, N'Max', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnMetadata] ([EntityExtnColumnMetadata_Id], [EntityExtnColumnMetadata_EntityId], [DataFieldType_ID], [EntityExtnColumnMetadata_NoOfColumn], [EntityExtnColumnMetadata_Dimension], [EntityExtnColumnMetadata_CreatedBy], [EntityExtnColumnMetadata_CreatedOn], [EntityExtnColumnMetadata_UpdatedBy], [EntityExtnColumnMetadata_UpdatedOn], [EntityExtnColumnMetadata_Status]) VALUES (@id5, @entityIdentifier, N'18dd64f3-330a-40ce-8777-c8a0256f6df6', 5, N'0', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnMetadata] ([EntityExtnColumnMetadata_Id], [EntityExtnColumnMetadata_EntityId], [DataFieldType_ID], [EntityExtnColumnMetadata_NoOfColumn], [EntityExtnColumnMetadata_Dimension], [EntityExtnColumnMetadata_CreatedBy], [EntityExtnColumnMetadata_CreatedOn], [EntityExtnColumnMetadata_UpdatedBy], [EntityExtnColumnMetadata_UpdatedOn], [EntityExtnColumnMetadata_Status]) VALUES (@id6, @entityIdentifier, N'7a31dc0a-6e6e-4284-88c1-cef92aa54782', 5, N'0', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnMetadata] ([EntityExtnColumnMetadata_Id], [EntityExtnColumnMetadata_EntityId], [DataFieldType_ID], [EntityExtnColumnMetadata_NoOfColumn], [EntityExtnColumnMetadata_Dimension], [EntityExtnColumnMetadata_CreatedBy], [EntityExtnColumnMetadata_CreatedOn], [EntityExtnColumnMetadata_UpdatedBy], [EntityExtnColumnMetadata_UpdatedOn], [EntityExtnColumnMetadata_Status]) VALUES (@id7, @entityIdentifier, N'f195bb56-894f-4ab0-9fc3-de7baf40ff31', 5, N'0', @CreatedBy, GETDATE(), NULL, NULL, 1) ");

            // Forty detail rows name the columns VirtualEntityExtn_Column1 to Column40, grouped by
            // metadata id: @id1 covers 1–5, @id2 6–10, @id3 11–15, @id4 16–25, @id5 26–30, @id6
            // 31–35 and @id7 36–40. Each group's size equals that row's NoOfColumn literal, so
            // changing either side means changing the other.
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id1,'VirtualEntityExtn_Column1', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id1, 'VirtualEntityExtn_Column2', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id1, 'VirtualEntityExtn_Column3', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id1, 'VirtualEntityExtn_Column4', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id1, 'VirtualEntityExtn_Column5', @CreatedBy, GETDATE(), NULL, NULL, 1) ");

            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id2, 'VirtualEntityExtn_Column6', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id2, 'VirtualEntityExtn_Column7', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id2, 'VirtualEntityExtn_Column8', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id2, 'VirtualEntityExtn_Column9', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id2, 'VirtualEntityExtn_Column10', @CreatedBy, GETDATE(), NULL, NULL, 1) ");

            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id3, 'VirtualEntityExtn_Column11', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id3, 'VirtualEntityExtn_Column12', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id3, 'VirtualEntityExtn_Column13', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id3, 'VirtualEntityExtn_Column14', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id3, 'VirtualEntityExtn_Column15', @CreatedBy, GETDATE(), NULL, NULL, 1) ");

            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id4, 'VirtualEntityExtn_Column16', @CreatedBy, GETDATE(), NULL,NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id4, 'VirtualEntityExtn_Column17', @CreatedBy, GETDATE(), NULL,NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id4, 'VirtualEntityExtn_Column18', @CreatedBy, GETDATE(), NULL,NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id4, 'VirtualEntityExtn_Column19', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id4, 'VirtualEntityExtn_Column20', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id4, 'VirtualEntityExtn_Column21', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id4, 'VirtualEntityExtn_Column22', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id4, 'VirtualEntityExtn_Column23', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id4, 'VirtualEntityExtn_Column24', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id4, 'VirtualEntityExtn_Column25', @CreatedBy, GETDATE(), NULL, NULL, 1) ");

            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id5, 'VirtualEntityExtn_Column26', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id5, 'VirtualEntityExtn_Column27', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id5, 'VirtualEntityExtn_Column28', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id5, 'VirtualEntityExtn_Column29', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id5, 'VirtualEntityExtn_Column30', @CreatedBy, GETDATE(), NULL, NULL, 1) ");

            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id6, 'VirtualEntityExtn_Column31', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id6, 'VirtualEntityExtn_Column32', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id6, 'VirtualEntityExtn_Column33', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id6, 'VirtualEntityExtn_Column34', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id6, 'VirtualEntityExtn_Column35', @CreatedBy, GETDATE(), NULL, NULL, 1) ");

            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id7, 'VirtualEntityExtn_Column36', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id7, 'VirtualEntityExtn_Column37', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id7, 'VirtualEntityExtn_Column38', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id7, 'VirtualEntityExtn_Column39', @CreatedBy, GETDATE(), NULL, NULL, 1) ");
            strSql.Append("INSERT [EntityExtnColumnDetails] ([EntityExtnColumnDetails_EntityId], [EntityExtnColumnDetails_ColumnMetadataId], [EntityExtnColumnDetails_ColumnName], [EntityExtnColumnDetails_CreatedBy], [EntityExtnColumnDetails_CreatedOn], [EntityExtnColumnDetails_UpdatedBy], [EntityExtnColumnDetails_UpdatedOn], [EntityExtnColumnDetails_Status]) VALUES (@entityIdentifier, @id7, 'VirtualEntityExtn_Column40', @CreatedBy, GETDATE(), NULL, NULL, 1) ");

            // Nothing in the batch checks for an existing layout. Calling this twice for one
            // entity inserts a second full set with new ids. DeleteVirtualEntityColumnDetails and
            // DeleteVirtualEntityColumnMetaData clear a layout by entity id.
            Database virtualEntity = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = virtualEntity.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityId";
            // A null entity id or user id is sent as an empty string, so both parameters are
            // always bound when the batch runs.
            dbParameter.Value = entityId ?? string.Empty;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = virtualEntity.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@CreatedBy";
            dbParameter.Value = createdBy ?? string.Empty;
            dbCommand.Parameters.Add(dbParameter);

            virtualEntity.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Gets the virtual entity data primary key.
        /// </summary>
        /// <param name="virtualEntity">Virtual entity.</param>
        /// <returns>string</returns>
        public string GetVirtualEntityDataPrimaryKey(VirtualEntity virtualEntity)
        {
            // Selects the same VirtualEntity_Id it filters on, so the method returns the record's
            // own Identifier when an active record exists with that entity id and tenant, and an
            // empty string otherwise. In effect it is an existence check. For example, Identifier
            // "X" returns "X" or "".
            string strSql = "SELECT VirtualEntity_Id FROM VirtualEntity  WHERE VirtualEntity_EntityId=@EntityName and VirtualEntity_Id=@Id and VirtualEntity_Status=@Status and (VirtualEntity_TenantId=@TenantId)";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql;
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = virtualEntity.EntityIdentifier;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Id";
            dbParameter.Value = virtualEntity.Identifier;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = virtualEntity.TenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            // The using block disposes the reader on both return paths. Only the first row is
            // read, and a DBNull value becomes an empty string.
            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                string entityId = string.Empty;
                if (dataReader.Read())
                {
                    entityId = dataReader[0].ToString();
                }
                return entityId;
            }
        }


        #region EntityDAL<VirtualEntity> methods
        /// <summary>
        /// The `as` cast yields null for any entity that is not a VirtualEntity, and the first
        /// parameter assignment then throws a NullReferenceException. The returned string is the
        /// database-generated record id.
        /// </summary>
        protected override string DoCreate(DataCreateRequest dataCreateRequest)
        {
            VirtualEntity virtualEntity = dataCreateRequest.Entity as VirtualEntity;

            StringBuilder columns = new StringBuilder();
            // The OUTPUT clause sits in the column fragment because T-SQL requires it between the
            // column list and VALUES. It returns the generated VirtualEntity_Id, which the insert
            // call below reads by that same column name.
            columns.Append(" (VirtualEntity_EntityId,VirtualEntity_TenantId,VirtualEntity_CreatedBy,VirtualEntity_CreatedOn,VirtualEntity_Status) OUTPUT Inserted.VirtualEntity_Id ");
            StringBuilder values = new StringBuilder();
            values.Append(" (@Id,@TenantId,@CreatedBy,getdate(),@Status) ");

            // Create insert query object for model entity
            InsertQuery insertQuery = new InsertQuery(
                                             GetConnectionStringName()
                                         )
            {
                Columns = columns,
                Values = values,
                PrimaryTableName = "VirtualEntity"
            };

            DbParameter dbParameter;

            dbParameter = insertQuery.CreateParameter();
            dbParameter.ParameterName = "@Id";
            // The parameter named @Id carries the entity's EntityIdentifier into
            // VirtualEntity_EntityId. The record's own id is not supplied here; the database
            // generates it.
            dbParameter.Value = virtualEntity.EntityIdentifier;
            insertQuery.AddParameter(dbParameter);

            dbParameter = insertQuery.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = virtualEntity.TenantId;
            insertQuery.AddParameter(dbParameter);

            dbParameter = insertQuery.CreateParameter();
            dbParameter.ParameterName = "@CreatedBy";
            dbParameter.Value = UserIdentity.UserId;
            insertQuery.AddParameter(dbParameter);

            dbParameter = insertQuery.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            insertQuery.AddParameter(dbParameter);

            DBAccess objDBAccess = new DBAccess(
                                        GetConnectionStringName()
                                    );

            // Privilege elevation surrounds only the insert call. The tenant is still written
            // explicitly from virtualEntity.TenantId through @TenantId.
            Context.ElevatePrivilege();
            // The generated id is written back onto the caller's entity object as well as
            // returned, so the caller's instance already carries its new Identifier afterwards.
            virtualEntity.Identifier = objDBAccess.InsertAndReturnGUIDWithOutTenantContext(insertQuery, "VirtualEntity_Id");
            Context.ClearPrivilegeElevation();

            return virtualEntity.Identifier;
        }

        /// <summary>
        /// Changes only VirtualEntity_UpdatedBy and VirtualEntity_UpdatedOn; no other entity field
        /// is written. The row must match the request's Identifier plus the entity's
        /// EntityIdentifier and TenantId. If any of them differs, zero rows change and no error is
        /// raised.
        /// </summary>
        protected override void DoUpdate(DataUpdateRequest dataUpdateRequest)
        {
            VirtualEntity virtualEntity = dataUpdateRequest.Entity as VirtualEntity;

            StringBuilder query = new StringBuilder();
            query.Append("Update VirtualEntity set VirtualEntity_UpdatedBy=@UpdatedBy,VirtualEntity_UpdatedOn=getdate()");

            UpdateQuery updateQuery = new UpdateQuery(
                                            GetConnectionStringName()
                                        );
            updateQuery.Query = query;
            // The WHERE clause is held in Condition, separate from the SET text in Query. All of
            // its placeholders, @Id, @EntityName and @TenantId, are bound below.
            updateQuery.Condition = new StringBuilder(" VirtualEntity_Id=@Id and VirtualEntity_EntityId =@EntityName and VirtualEntity_TenantId =@TenantId");

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = query.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = updateQuery.CreateParameter();
            dbParameter.ParameterName = "@UpdatedBy";
            dbParameter.Value = UserIdentity.UserId;
            updateQuery.AddParameter(dbParameter);

            dbParameter = updateQuery.CreateParameter();
            dbParameter.ParameterName = "@Id";
            // The record id comes from the request, while the entity id and tenant come from the
            // entity object, so all three must describe the same record.
            dbParameter.Value = dataUpdateRequest.Identifier;
            updateQuery.AddParameter(dbParameter);

            dbParameter = updateQuery.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = virtualEntity.EntityIdentifier;
            updateQuery.AddParameter(dbParameter);

            dbParameter = updateQuery.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = virtualEntity.TenantId;
            updateQuery.AddParameter(dbParameter);

            DBAccess objDBAccess = new DBAccess(
                                            GetConnectionStringName()
                                        );
            Context.ElevatePrivilege();
            objDBAccess.ExecuteNonQueryWithOutTenantContext((TransactionalQuery)updateQuery);
            Context.ClearPrivilegeElevation();
        }

        /// <summary>
        /// The request must be a VirtualEntityDataFetchRequest. Any other type leaves the cast
        /// null, and reading EntityIdentifier then throws. Returns null when no active record
        /// matches.
        /// </summary>
        protected override VirtualEntity DoFetch(DataFetchRequest dataFetchRequest)
        {
            VirtualEntityDataFetchRequest virtualEntityDataFetchRequest = dataFetchRequest as VirtualEntityDataFetchRequest;

            StringBuilder columns = new StringBuilder();
            columns.Append("select VirtualEntity_EntityId,VirtualEntity_TenantId,VirtualEntity_Id from VirtualEntity ");
            // OperationalTenantId is passed both to the FetchQuery and as the @TenantId filter.
            // Only records stored for that tenant are returned.
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName(), dataFetchRequest.OperationalTenantId)
            {
                SelectCondition = columns
            };

            StringBuilder strCondition = new StringBuilder();
            strCondition.Append(" VirtualEntity_Status=@Status and VirtualEntity_Id=@Id and VirtualEntity_TenantId =@TenantId and VirtualEntity_EntityId=@EntityName");
            fetchQuery.FilterCondition = strCondition;
            DbParameter dbParameter;

            dbParameter = fetchQuery.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            fetchQuery.AddParameter(dbParameter);

            dbParameter = fetchQuery.CreateParameter();
            dbParameter.ParameterName = "@Id";
            dbParameter.Value = dataFetchRequest.Identifier;
            fetchQuery.AddParameter(dbParameter);

            dbParameter = fetchQuery.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = dataFetchRequest.OperationalTenantId;
            fetchQuery.AddParameter(dbParameter);

            dbParameter = fetchQuery.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = virtualEntityDataFetchRequest.EntityIdentifier;
            fetchQuery.AddParameter(dbParameter);

            DBAccess objDBAccess = new DBAccess(GetConnectionStringName());

            Context.ElevatePrivilege();
            using (IDataReader dataReader = objDBAccess.ExecuteReaderWithoutTenantContext(fetchQuery))
            {
                // Elevation is cleared as soon as the reader is open, before any rows are read.
                // The open reader stays usable inside the using block.
                Context.ClearPrivilegeElevation();
                VirtualEntity virtualEntity = null;
                // At most one row is mapped. The filter on the record id together with entity,
                // tenant and active status singles out one record.
                if (dataReader.Read())
                {
                    virtualEntity = new VirtualEntity(dataReader["VirtualEntity_EntityId"].ToString());
                    virtualEntity.TenantId = dataReader["VirtualEntity_TenantId"].ToString();
                    virtualEntity.Identifier = dataReader["VirtualEntity_Id"].ToString();
                }
                return virtualEntity;
            }
        }

        /// <summary>
        /// Lists a page of active records for one entity and tenant, keyed by record id. The inner
        /// query numbers rows in sort order, and the outer query selects a RowNum range from them.
        /// </summary>
        protected override Dictionary<string, VirtualEntity> DoSearch(DataSearchRequest dataSearchRequest)
        {
            Database db = CelloDbFactory.CreateDataBase(
                                            GetConnectionStringName());
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            VirtualEntitySearchCondition virtualEntitySearchCondition = (VirtualEntitySearchCondition)dataSearchRequest.SearchCondition;
            // The sort defaults are written back into the caller's search-condition object, so the
            // caller sees VirtualEntity_CreatedOn and DESC there after the call.
            virtualEntitySearchCondition.SortString = string.IsNullOrEmpty(
                           virtualEntitySearchCondition.SortString)
                           ? "VirtualEntity_CreatedOn"
                           : virtualEntitySearchCondition.SortString;
            virtualEntitySearchCondition.SortExpression = string.IsNullOrEmpty(
                           virtualEntitySearchCondition.SortExpression)
                           ? "DESC"
                           : virtualEntitySearchCondition.SortExpression;

            // The direction is reduced to one of two keywords before it enters the SQL text. For
            // example, " asc " becomes ASC, while "up" or "desc" become DESC.
            string sortDirection = string.Equals(virtualEntitySearchCondition.SortExpression.Trim(), "ASC", StringComparison.OrdinalIgnoreCase)
                           ? "ASC"
                           : "DESC";

            // The column and direction are formatted into the text because ORDER BY cannot use
            // parameters. The column has already been quoted by QuoteSortColumn, and the direction
            // is one of the two fixed words.
            StringBuilder innerQuery = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "SELECT ROW_NUMBER() OVER(ORDER BY {0} {1}) as RowNum,VirtualEntity_EntityId,VirtualEntity_TenantId,VirtualEntity_Id FROM VirtualEntity WHERE  ",
                           QuoteSortColumn(virtualEntitySearchCondition.SortString),
                           sortDirection));
            // A non-null Condition is placed as raw text inside IN (...), so it must be a
            // comma-separated list that SQL accepts there. A null Condition means no id filter.
            if (virtualEntitySearchCondition.Condition != null)
            {
                innerQuery.AppendFormat(" VirtualEntity_Status=@Status and VirtualEntity_EntityId=@EntityName and VirtualEntity_TenantId =@TenantId and VirtualEntity_Id in ({0})", virtualEntitySearchCondition.Condition);
            }
            else
            {
                innerQuery.Append(" VirtualEntity_Status=@Status and VirtualEntity_EntityId=@EntityName and VirtualEntity_TenantId =@TenantId");
            }
            StringBuilder strQuery = new StringBuilder();
            strQuery.Append(string.Format(CultureInfo.InstalledUICulture,
                           "SELECT VE.VirtualEntity_EntityId,VE.VirtualEntity_TenantId,VE.VirtualEntity_Id FROM ({0}) as VE ",
                           innerQuery.ToString()));
            // Paging applies only when both bounds are positive, and the range is inclusive on a
            // 1-based ROW_NUMBER. Start 11 and end 20 return rows 11 through 20, which is ten
            // records. If either bound is zero or less, all matching records are returned.
            if (virtualEntitySearchCondition.RecordEnd > 0 &&
                           virtualEntitySearchCondition.RecordStart > 0)
            {
                strQuery.Append(" WHERE RowNum >= @start AND RowNum <= @end");
                // Parameters can be added before the command text is assigned at 1043, because the
                // parameter collection does not depend on the text.
                DbHelper.AddParameter("@start", virtualEntitySearchCondition.RecordStart, db, dbCommand);
                DbHelper.AddParameter("@end", virtualEntitySearchCondition.RecordEnd, db, dbCommand);
            }

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            if (dataSearchRequest.SearchCondition.Condition != null)
            {
                dbParameter = db.DbProviderFactory.CreateParameter();
                dbParameter.ParameterName = "@Condition";
                dbParameter.Value = dataSearchRequest.SearchCondition.Condition;
                dbCommand.Parameters.Add(dbParameter);
            }

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            // The tenant comes from the request's OperationalTenantId and the entity id from the
            // request itself, not from the search-condition object.
            dbParameter.Value = dataSearchRequest.OperationalTenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = dataSearchRequest.EntityIdentifier;
            dbCommand.Parameters.Add(dbParameter);

            dbCommand.CommandText = strQuery.ToString();
            dbCommand.CommandType = CommandType.Text;
            Dictionary<string, VirtualEntity> entities = new Dictionary<string, VirtualEntity>();
            VirtualEntity virtualEntityModel = null;
            // When rows repeat an Identifier, the first one read is kept and the later ones are
            // skipped. The reader is disposed when the dictionary is returned.
            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    virtualEntityModel = GetVirtualEntityFromReader(dataReader);
                    if (!entities.ContainsKey(virtualEntityModel.Identifier))
                    {
                        entities.Add(virtualEntityModel.Identifier, virtualEntityModel);
                    }
                }
                return entities;
            }
        }

        protected override void DoDelete(DataDeleteRequest dataDeleteRequest)
        {
            // Virtual entity records are only soft deleted.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Marks one VirtualEntity record inactive. DoDelete throws NotSupportedException, so this
        /// is the only per-record removal path.
        /// </summary>
        protected override void DoSoftDelete(DataDeleteRequest dataDeleteRequest)
        {
            VirtualEntity virtualEntity = dataDeleteRequest.Entity as VirtualEntity;
            StringBuilder query = new StringBuilder();
            query.Append("Update VirtualEntity set VirtualEntity_Status=@Status");

            UpdateQuery updateQuery = new UpdateQuery(
                                                        GetConnectionStringName()
                                                     );
            updateQuery.Query = query;

            // The entity id and tenant come from the entity object, and the record id comes from
            // the request. A mismatch between them updates nothing.
            updateQuery.Condition = new StringBuilder(" VirtualEntity_EntityId =@EntityName and VirtualEntity_TenantId =@TenantId and VirtualEntity_Id=@Id");

            DbParameter dbParameter;
            dbParameter = updateQuery.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = false;
            updateQuery.AddParameter(dbParameter);

            dbParameter = updateQuery.CreateParameter();
            dbParameter.ParameterName = "@EntityName";
            dbParameter.Value = virtualEntity.EntityIdentifier;
            updateQuery.AddParameter(dbParameter);

            dbParameter = updateQuery.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = virtualEntity.TenantId;
            updateQuery.AddParameter(dbParameter);

            dbParameter = updateQuery.CreateParameter();
            dbParameter.ParameterName = "@Id";
            dbParameter.Value = dataDeleteRequest.Identifier;
            updateQuery.AddParameter(dbParameter);

            DBAccess objDBAccess = new DBAccess(
                                        GetConnectionStringName()
                                    );
            Context.ElevatePrivilege();
            // Runs under elevated privilege, and the elevation is cleared right after the call
            // returns.
            objDBAccess.ExecuteNonQueryWithOutTenantContext((TransactionalQuery)updateQuery);
            Context.ClearPrivilegeElevation();
        }
        #endregion

        #region Function Shared by Virtual Entity and Virtual Extension of Entity
        /// <summary>
        /// Gets the virtual entity data.
        /// </summary>
        /// <param name="tenantId">Tenant Id.</param>
        /// <param name="entityMetaData">Entity meta data.</param>
        /// <param name="primaryKey">Primary Key.</param>
        /// <returns>string</returns>
        public string GetVirtualEntityData(string tenantId, EntityMetaData entityMetaData, string primaryKey)
        {
            StringBuilder strSql = new StringBuilder();
            // Keeps only the part after the first dot for use as a column prefix.
            // "dbo.VirtualEntityExtn" gives "VirtualEntityExtn", and "a.b.c" gives "b". The FROM
            // clause still uses the full name.
            string extnTableName = entityMetaData.ExtendedSchemaTableName.Contains(".") ? entityMetaData.ExtendedSchemaTableName.Split('.')[1] : entityMetaData.ExtendedSchemaTableName;
            if (!string.IsNullOrEmpty(entityMetaData.DisplayColumnName))
            {
                // Extension columns are named by prefixing the table name. With table
                // VirtualEntityExtn, the filters read VirtualEntityExtn_TenantId, _ReferenceId,
                // _EntityId and _Status. The display column is qualified with the table name as
                // well.
                strSql.Append("SELECT " + extnTableName + "." + entityMetaData.DisplayColumnName + " FROM " + entityMetaData.ExtendedSchemaTableName +
                               " WHERE " + extnTableName + "_TenantId=@TenantId and " + extnTableName + "_ReferenceId= @primaryKey and " + extnTableName + "_EntityId=@EntityId and " + extnTableName + "_Status=@Status");
            }
            else
            {
                // Without a display column it selects ReferenceId, which equals primaryKey. The
                // result is then primaryKey when an active row exists and an empty string
                // otherwise.
                strSql.Append("SELECT " + extnTableName + "_ReferenceId FROM " + entityMetaData.ExtendedSchemaTableName +
                               " WHERE " + extnTableName + "_TenantId=@TenantId and " + extnTableName + "_ReferenceId= @primaryKey and " + extnTableName + "_EntityId=@EntityId and " + extnTableName + "_Status=@Status");
            }

            // The connection comes from the metadata, so extension data can be read from a
            // different database than the definition tables.
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName(entityMetaData));
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@primaryKey";
            dbParameter.Value = primaryKey;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityId";
            dbParameter.Value = entityMetaData.EntityIdentifier;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                // Returns the first column of the first row, or an empty string when no row
                // matches. A DBNull value also becomes an empty string through ToString.
                if (dataReader.Read())
                {
                    return dataReader[0].ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the entity data.
        /// </summary>
        /// <param name="tenantId">Tenant Id.</param>
        /// <param name="entityMetaData">Entity meta data.</param>
        /// <param name="primaryKey">Primary Key.</param>
        /// <returns>string</returns>
        public string GetEntityData(string tenantId, EntityMetaData entityMetaData, string primaryKey)
        {
            // Reads one record's display value straight from the entity's base table. The table,
            // key, tenant column and display column names all come from EntityMetaData, and unlike
            // the extension lookup there is no entity-id filter.
            StringBuilder strSql = new StringBuilder();
            if (!string.IsNullOrEmpty(entityMetaData.DisplayColumnName))
            {
                // The status column name is built from the entity id. For example,
                // EntityIdentifier "Customer" gives the filter Customer_Status=@Status, so the
                // base table must have a column with that name.
                strSql.Append("SELECT " + entityMetaData.DisplayColumnName + " FROM " + entityMetaData.SchemaTableName + " WHERE " + entityMetaData.TenantIdColumnName + "=@TenantId and " + entityMetaData.PrimaryKeyName + "= @primaryKey and " + entityMetaData.EntityIdentifier + "_Status=@Status");
            }
            else
            {
                // Without a display column it returns the primary key value itself. As in
                // GetVirtualEntityData, an empty string means there is no active record with that
                // key for the tenant.
                strSql.Append("SELECT " + entityMetaData.PrimaryKeyName + " FROM " + entityMetaData.SchemaTableName + " WHERE " + entityMetaData.TenantIdColumnName + "=@TenantId and " + entityMetaData.PrimaryKeyName + "= @primaryKey and " + entityMetaData.EntityIdentifier + "_Status=@Status");
            }
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName(entityMetaData));
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@primaryKey";
            dbParameter.Value = primaryKey;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                if (dataReader.Read())
                {
                    return dataReader[0].ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Searches the virtual entity data.
        /// </summary>
        /// <param name="tenantId">Tenant Id.</param>
        /// <param name="entityMetaData">Entity meta data.</param>
        /// <param name="ids">Ids.</param>
        /// <returns>Virtual Entities dictionary</returns>
        public Dictionary<string, string> SearchVirtualEntityData(string tenantId, EntityMetaData entityMetaData, string[] ids)
        {
            // Returns a map from reference id to display value for active extension rows of one
            // entity and tenant, optionally limited to the given ids.
            StringBuilder strSql = new StringBuilder();
            string extnTableName = entityMetaData.ExtendedSchemaTableName.Contains(".") ? entityMetaData.ExtendedSchemaTableName.Split('.')[1] : entityMetaData.ExtendedSchemaTableName;
            if (!string.IsNullOrEmpty(entityMetaData.DisplayColumnName))
            {
                strSql.Append("SELECT " + extnTableName + "_ReferenceId," + entityMetaData.DisplayColumnName + " FROM " + entityMetaData.ExtendedSchemaTableName + " WHERE " + extnTableName + "_TenantId=@TenantId and " + extnTableName + "_EntityId=@EntityId and " + extnTableName + "_Status=@Status");
            }
            else
            {
                // ReferenceId is selected twice so that reader column 1 always exists. In this
                // branch each key maps to itself.
                strSql.Append("SELECT " + extnTableName + "_ReferenceId," + extnTableName + "_ReferenceId FROM " + entityMetaData.ExtendedSchemaTableName + " WHERE " + extnTableName + "_TenantId=@TenantId and " + extnTableName + "_EntityId=@EntityId and " + extnTableName + "_Status=@Status");
            }

            // A null or empty ids array adds no IN filter, so every active row for the tenant and
            // entity is returned. Placeholders are generated per id for the same reason as in
            // DeletePrivilege.
            if (ids != null && ids.Length > 0)
            {
                string[] idParameterNames = new string[ids.Length];
                for (int index = 0; index < ids.Length; index++)
                {
                    idParameterNames[index] = "@ReferenceId" + index.ToString(CultureInfo.InvariantCulture);
                }
                // With two ids and table VirtualEntityExtn, this appends " AND
                // VirtualEntityExtn_ReferenceId IN (@ReferenceId0,@ReferenceId1)".
                strSql.AppendFormat(" AND {0}_ReferenceId IN ({1})", extnTableName, string.Join(",", idParameterNames));
            }
            Dictionary<string, string> dataValues = new Dictionary<string, string>();

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName(entityMetaData));
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbParameter dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@TenantId";
            dbParameter.Value = tenantId;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@EntityId";
            dbParameter.Value = entityMetaData.EntityIdentifier;
            dbCommand.Parameters.Add(dbParameter);

            dbParameter = db.DbProviderFactory.CreateParameter();
            dbParameter.ParameterName = "@Status";
            dbParameter.Value = true;
            dbCommand.Parameters.Add(dbParameter);

            // The parameter loop repeats the name format from 1241 index by index. An empty array
            // adds nothing, matching the skipped filter above.
            if (ids != null)
            {
                for (int index = 0; index < ids.Length; index++)
                {
                    dbParameter = db.DbProviderFactory.CreateParameter();
                    dbParameter.ParameterName = "@ReferenceId" + index.ToString(CultureInfo.InvariantCulture);
                    // A null id is bound as an empty string, so every generated placeholder has a
                    // parameter.
                    dbParameter.Value = ids[index] ?? string.Empty;
                    dbCommand.Parameters.Add(dbParameter);
                }
            }

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    string key = dataReader[0].ToString();
                    string value = dataReader[1].ToString();
                    // Rows with an empty key are skipped. When keys repeat, the first row's value
                    // is kept.
                    if (!string.IsNullOrEmpty(key) && !dataValues.ContainsKey(key))
                    {
                        dataValues.Add(key, value);
                    }
                }
                return dataValues;
            }
        }

        /// <summary>
        /// Searches the entity data.
        /// </summary>
        /// <param name="tenantId">Tenant Id.</param>
        /// <param name="entityMetaData">Entity meta data.</param>
        /// <param name="ids">Ids.</param>
        /// <returns>Entity dictionary</returns>
        public Dictionary<string, string> SearchEntityData(string tenantId, EntityMetaData entityMetaData, string[] ids)
        {
            // Same contract as SearchVirtualEntityData, but it reads the entity's base table,
            // keyed by PrimaryKeyName, with status column EntityIdentifier + "_Status" and no
            // entity-id filter.
            StringBuilder strSql = new StringBuilder();
            if (!string.IsNullOrEmpty(entityMetaData.DisplayColumnName))
            {
                strSql.Append("SELECT " + entityMetaData.PrimaryKeyName + "," + entityMetaData.DisplayColumnName + " FROM " + entityMetaData.SchemaTableName + " WHERE " + entityMetaData.TenantIdColumnName + "=@TenantId and " + entityMetaData.EntityIdentifier + "_Status=@Status");
            }
            else
            {
                // Without a display column the primary key is selected twice, so each key maps to
                // itself.
                strSql.Append("SELECT " + entityMetaData.PrimaryKeyName + "," + entityMetaData.PrimaryKeyName + " FROM " + entityMetaData.SchemaTableName + " WHERE " + entityMetaData.TenantIdColumnName + "=@TenantId and " + entityMetaData.EntityIdentifier + "_Status=@Status");
            }

            if (ids != null && ids.Length > 0)
            {
                string[] idParameterNames = new string[ids.Length];
                for (int index = 0; index < ids.Length; index++)
                {
                    idParameterNames[index] = "@Key" + index.ToString(CultureInfo.InvariantCulture);
                }
                // The IN filter targets the primary key column, with placeholders @Key0, @Key1 and
                // so on, one per id.
                strSql.AppendFormat(" AND {0} IN ({1})", entityMetaData.PrimaryKeyName, string.Join(",", idParameterNames));
            }
            Dictionary<string, string> dataValues = new Dictionary<string, string>();

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName(entityMetaData));
            DbCommand dbCommand = db.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = strSql.ToString();
            dbCommand.CommandType = CommandType.Text;

            DbHelper.AddParameter("@TenantId", tenantId, db, dbCommand);
            DbHelper.AddParameter("@Status", true, db, dbCommand);

            if (ids != null)
            {
                for (int index = 0; index < ids.Length; index++)
                {
                    // Each parameter name is built exactly as its placeholder at 1317. A null id
                    // becomes an empty string.
                    DbHelper.AddParameter("@Key" + index.ToString(CultureInfo.InvariantCulture), ids[index] ?? string.Empty, db, dbCommand);
                }
            }

            using (IDataReader dataReader = db.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    string key = dataReader[0].ToString();
                    string value = dataReader[1].ToString();
                    if (!string.IsNullOrEmpty(key) && !dataValues.ContainsKey(key))
                    {
                        dataValues.Add(key, value);
                    }
                }
                return dataValues;
            }
        }

        /// <summary>
        /// Prefers the connection name stored on the entity definition and falls back to a fixed
        /// application connection when it is null or empty. A null entityMetaData throws here.
        /// </summary>
        private static string GetConnectionStringName(EntityMetaData entityMetaData)
        {
            if (!string.IsNullOrEmpty(entityMetaData.EntitySchemaTableConnectionStringName))
            {
                return entityMetaData.EntitySchemaTableConnectionStringName;
            }
            else
            {
                return "ApplicationConnectionString";
            }
        }
        #endregion
    }
}
