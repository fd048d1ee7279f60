/*
 * Stores and reads role-to-feature assignments in the RoleFeature table, and looks up privilege
 * codes for feature codes in the FeaturePrivileges table. Every public method first checks its
 * arguments, then opens its own Database through CelloDbFactory using the fixed name from
 * GetConnectionStringName. It then builds a text SQL command whose values are bound through
 * provider-created parameters, and runs it. No state is kept between calls. Rows are identified by
 * tenant, role and feature together; the count query in SaveFeaturesToRole and
 * CheckDuplicateRoleFeature decides whether such a row exists. When writing, an empty DataScopeId
 * becomes a database null and a null Status becomes true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.DAL.AccessControlManagement;

namespace NorbeVex.SqlDAL.AccessControlManagement
{
    /// <summary>
    /// Feature Management Data  acccess logic class.
    /// </summary>
    public class FeatureDAL : IFeatureDAL
    {
        /// <summary>
        /// Save Features to role
        /// </summary>
        /// <param name="roleFeatures">List of RoleFeatures</param>
        public void SaveFeaturesToRole(List<RoleFeature> roleFeatures)
        {
            // A null or empty list throws ArgumentException before any connection is made, so
            // nothing is written.
            if (roleFeatures == null || roleFeatures.Count <= 0)
            {
                throw new ArgumentException(string.Format("Role Features are null or empty."), "roleFeatures");
            }


            // One Database serves the whole batch. Items are handled in list order, each with a
            // count query followed by an insert or update sent at once. An exception on one item
            // stops the loop, and the items before it have already been sent.
            Database _db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            foreach (RoleFeature roleFeature in roleFeatures)
            {
                StringBuilder sb_SP = new StringBuilder();
                // Counts the rows for this tenant, role and feature triple; the result picks
                // insert or update below. Status is not filtered, so an inactive row still counts
                // as existing.
                sb_SP.Append("select Count(RoleFeature_ID) from RoleFeature where RoleFeature_TenantID=@tenantId and RoleFeature_RoleID=@roleId and RoleFeature_FeatureID=@featureId");
                System.Data.Common.DbCommand cmd = _db.DbProviderFactory.CreateCommand();

                cmd.CommandText = sb_SP.ToString();
                cmd.CommandType = CommandType.Text;

                System.Data.Common.DbParameter parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@featureId";
                parameter.Value = roleFeature.FeatureId;
                cmd.Parameters.Add(parameter);

                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@tenantId";
                parameter.Value = roleFeature.TenantId;
                cmd.Parameters.Add(parameter);

                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@roleId";
                parameter.Value = roleFeature.RoleId;
                cmd.Parameters.Add(parameter);

                // ExecuteScalar returns an object, which is unboxed to int here; zero means no row
                // exists yet for the triple.
                int rowCount = (int)_db.ExecuteScalar(cmd);

                // For example, a count of 0 builds the insert, while a count of 1 or more builds
                // the update, which then changes every row matching the triple.
                if (rowCount <= 0)
                {
                    sb_SP = new StringBuilder();
                    // The insert fills only the Created columns and leaves UpdatedBy and UpdatedOn
                    // unset.
                    sb_SP.Append("insert into RoleFeature(RoleFeature_FeatureID,RoleFeature_DataScopeID,RoleFeature_TenantID,RoleFeature_RoleID,RoleFeature_CreatedOn,RoleFeature_CreatedBy,RoleFeature_Status) ");
                    sb_SP.Append("values(@featureId,@dataScopeId,@tenantId,@roleId,@createdOn,@createdBy,@status);");
                }
                else
                {
                    sb_SP = new StringBuilder();
                    // The update leaves CreatedOn and CreatedBy as they were and stamps the
                    // Updated columns instead.
                    sb_SP.Append("Update RoleFeature set RoleFeature_DataScopeID=@dataScopeId,RoleFeature_UpdatedBy=@updatedBy,RoleFeature_UpdatedOn=@updatedOn,RoleFeature_Status=@status ");
                    sb_SP.Append(" where RoleFeature_FeatureID=@featureId and RoleFeature_RoleID=@roleId and RoleFeature_TenantID=@tenantId ");
                }


                // A fresh command is needed because the text has changed. Both branches get the
                // same nine parameters, even though the insert uses only seven of them and the
                // update uses seven others.
                cmd = _db.DbProviderFactory.CreateCommand();
                cmd.CommandText = sb_SP.ToString();
                cmd.CommandType = CommandType.Text;

                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@featureId";
                parameter.Value = roleFeature.FeatureId;
                cmd.Parameters.Add(parameter);

                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@dataScopeId";
                // A null or empty DataScopeId is stored as a database null, never as an empty
                // string.
                if (string.IsNullOrEmpty(roleFeature.DataScopeId))
                {
                    parameter.Value = DBNull.Value;
                }
                else
                {
                    parameter.Value = roleFeature.DataScopeId;
                }
                cmd.Parameters.Add(parameter);

                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@tenantId";
                parameter.Value = roleFeature.TenantId;
                cmd.Parameters.Add(parameter);

                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@roleId";
                parameter.Value = roleFeature.RoleId;
                cmd.Parameters.Add(parameter);

                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@createdOn";
                // CreatedOn keeps only the local date at midnight, while UpdatedOn further down
                // keeps the full local time.
                parameter.Value = DateTime.Now.Date;
                cmd.Parameters.Add(parameter);

                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@createdBy";
                // The acting user comes from the static UserIdentity.UserId, not from the
                // RoleFeature item.
                parameter.Value = NorbeVex.Library.UserIdentity.UserId;
                cmd.Parameters.Add(parameter);

                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@updatedBy";
                parameter.Value = NorbeVex.Library.UserIdentity.UserId;
                cmd.Parameters.Add(parameter);

                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@updatedOn";
                parameter.Value = DateTime.Now;
                cmd.Parameters.Add(parameter);

                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@status";
                // Status is a nullable bool; when it is null the row is saved as true.
                parameter.Value = roleFeature.Status ?? true;
                cmd.Parameters.Add(parameter);

                // The affected-row count is not checked here, unlike in UpdateRoleFeature.
                _db.ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Add feature to role
        /// </summary>
        /// <param name="tenantCode">Tenant code</param>
        /// <param name="roleFeature">Role Feature</param>
        /// <returns>Id of the added role feature</returns>
        public string AddFeatureToRole(string tenantCode, RoleFeature roleFeature)
        {
            // The checks run in this order, and the first one that fails throws. The tenant is
            // taken from tenantCode rather than from roleFeature.TenantId.
            if (roleFeature == null)
            {
                throw new ArgumentException(string.Format("Role Feature is null."), "roleFeature");
            }
            if (string.IsNullOrEmpty(roleFeature.FeatureId))
            {
                throw new ArgumentException(string.Format("Feature Id is null or empty."), "Feature Id");
            }
            if (string.IsNullOrEmpty(roleFeature.RoleId))
            {
                throw new ArgumentException(string.Format("Role Id is null or empty."), "Role Id");
            }
            if (string.IsNullOrEmpty(tenantCode))
            {
                throw new ArgumentException(string.Format("Tenant Id is null or empty."), "tenantCode");
            }

            StringBuilder sb_SP = new StringBuilder();
            // The OUTPUT clause makes the insert return the new RoleFeature_ID as a one-row result
            // set, which the reader below picks up.
            sb_SP.Append("insert into RoleFeature(RoleFeature_FeatureID,RoleFeature_DataScopeID,RoleFeature_TenantID,RoleFeature_RoleID,RoleFeature_CreatedOn,RoleFeature_CreatedBy,RoleFeature_Status) OUTPUT Inserted.RoleFeature_ID ");
            sb_SP.Append("values(@featureId,@dataScopeId,@tenantId,@roleId,@createdOn,@createdBy,@status);");
            Database _db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            System.Data.Common.DbCommand cmd = _db.DbProviderFactory.CreateCommand();
            cmd.CommandText = sb_SP.ToString();
            cmd.CommandType = CommandType.Text;

            System.Data.Common.DbParameter parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@featureId";
            parameter.Value = roleFeature.FeatureId;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@dataScopeId";
            // An empty or null data scope is mapped to a database null, as in SaveFeaturesToRole.
            if (string.IsNullOrEmpty(roleFeature.DataScopeId))
            {
                parameter.Value = DBNull.Value;
            }
            else
            {
                parameter.Value = roleFeature.DataScopeId;
            }
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@tenantId";
            parameter.Value = tenantCode;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@roleId";
            parameter.Value = roleFeature.RoleId;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@createdOn";
            // Only the date part is stored as the creation stamp.
            parameter.Value = DateTime.Now.Date;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@createdBy";
            parameter.Value = NorbeVex.Library.UserIdentity.UserId;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@status";
            // A missing Status defaults to true, so the new assignment is active.
            parameter.Value = roleFeature.Status ?? true;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "RoleFeature_ID";
            parameter.Direction = ParameterDirection.Output;
            parameter.DbType = DbType.Guid;
            cmd.Parameters.Add(parameter);

            IDataReader reader = null;

            try
            {
                // ExecuteReader is used instead of ExecuteNonQuery so that the id returned by the
                // OUTPUT clause can be read.
                reader = _db.ExecuteReader(cmd);
                if (reader.Read())
                {
                    // Column 0 is the inserted id, read as a Guid. The default ToString gives the
                    // hyphenated 36-character form, such as 8-4-4-4-12 hex digits.
                    Guid id = reader.GetGuid(0);
                    return id.ToString();
                }

                // If the insert returns no row, the caller gets an empty string rather than an
                // exception.
                return string.Empty;
            }
            finally
            {
                // Runs on both the return paths and on exceptions, so the reader is always closed.
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Check if feature is already exist for role
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="roleFeature"></param>
        /// <returns>feature exist - true or false</returns>
        public bool CheckDuplicateRoleFeature(string tenantId, RoleFeature roleFeature)
        {
            // The same argument checks as AddFeatureToRole apply, here against the tenantId
            // parameter.
            if (roleFeature == null)
            {
                throw new ArgumentException(string.Format("Role Feature is null."), "roleFeature");
            }
            if (string.IsNullOrEmpty(roleFeature.FeatureId))
            {
                throw new ArgumentException(string.Format("Feature Id is null or empty."), "Feature Id");
            }
            if (string.IsNullOrEmpty(roleFeature.RoleId))
            {
                throw new ArgumentException(string.Format("Role Id is null or empty."), "Role Id");
            }
            if (string.IsNullOrEmpty(tenantId))
            {
                throw new ArgumentException(string.Format("Tenant Id is null or empty."), "tenantId");
            }
            StringBuilder sb_SP = new StringBuilder();
            // This is the same triple count that SaveFeaturesToRole uses. Rows of any Status
            // count, so a deactivated assignment still reports as a duplicate.
            sb_SP.Append("select Count(RoleFeature_ID) from RoleFeature where RoleFeature_TenantID=@tenantId and RoleFeature_RoleID=@roleId and RoleFeature_FeatureID=@featureId");

            Database _db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            System.Data.Common.DbCommand cmd = _db.DbProviderFactory.CreateCommand();

            cmd.CommandText = sb_SP.ToString();
            cmd.CommandType = CommandType.Text;

            System.Data.Common.DbParameter parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@featureId";
            parameter.Value = roleFeature.FeatureId;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@tenantId";
            parameter.Value = tenantId;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@roleId";
            parameter.Value = roleFeature.RoleId;
            cmd.Parameters.Add(parameter);

            int rowCount = (int)_db.ExecuteScalar(cmd);

            // For example, a count of 0 returns false, while a count of 1 or 2 returns true.
            if (rowCount <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Update role feature
        /// </summary>
        /// <param name="roleFeature">Role Feature</param>
        public void UpdateRoleFeature(RoleFeature roleFeature)
        {
            // The tenant is read from roleFeature.TenantId here, unlike AddFeatureToRole, which
            // takes it as a separate argument.
            if (roleFeature == null)
            {
                throw new ArgumentException(string.Format("Role feature Details are null."), "roleFeature");
            }
            if (string.IsNullOrEmpty(roleFeature.FeatureId))
            {
                throw new ArgumentException(string.Format("Feature Id is null or empty."), "Feature Id");
            }
            if (string.IsNullOrEmpty(roleFeature.RoleId))
            {
                throw new ArgumentException(string.Format("Role Id is null or empty."), "Role Id");
            }
            if (string.IsNullOrEmpty(roleFeature.TenantId))
            {
                throw new ArgumentException(string.Format("Tenant Id is null or empty."), "Tenant Id");
            }

            StringBuilder sb_SP = new StringBuilder();
            // Only the data scope, status and Updated columns change; the triple columns and the
            // Created columns are left as they are.
            sb_SP.Append("Update RoleFeature set RoleFeature_DataScopeID=@dataScopeId,RoleFeature_UpdatedBy=@updatedBy,RoleFeature_UpdatedOn=@updatedOn,RoleFeature_Status=@status ");
            sb_SP.Append(" where RoleFeature_FeatureID=@featureId and RoleFeature_RoleID=@roleId and RoleFeature_TenantID=@tenantId ");

            // When Id is given, the update is narrowed to that one row. Without it, every row
            // matching the triple is updated.
            if (!string.IsNullOrEmpty(roleFeature.Id))
            {
                sb_SP.Append(" and RoleFeature_ID = @id ");
            }

            Database _db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            System.Data.Common.DbCommand cmd = _db.DbProviderFactory.CreateCommand();
            cmd.CommandText = sb_SP.ToString();
            cmd.CommandType = CommandType.Text;

            System.Data.Common.DbParameter parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@dataScopeId";
            if (string.IsNullOrEmpty(roleFeature.DataScopeId))
            {
                parameter.Value = DBNull.Value;
            }
            else
            {
                parameter.Value = roleFeature.DataScopeId;
            }
            cmd.Parameters.Add(parameter);

            // The @id parameter is added only under the same condition as its WHERE clause, which
            // keeps the text and the parameters in step.
            if (!string.IsNullOrEmpty(roleFeature.Id))
            {
                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@id";
                parameter.Value = roleFeature.Id;
                cmd.Parameters.Add(parameter);
            }

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@featureId";
            parameter.Value = roleFeature.FeatureId;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@roleId";
            parameter.Value = roleFeature.RoleId;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@tenantId";
            parameter.Value = roleFeature.TenantId;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@updatedBy";
            parameter.Value = NorbeVex.Library.UserIdentity.UserId;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@updatedOn";
            // Full local date and time, unlike the date-only CreatedOn written on insert.
            parameter.Value = DateTime.Now;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@status";
            parameter.Value = roleFeature.Status ?? true;
            cmd.Parameters.Add(parameter);

            // Zero affected rows throws ArgumentException naming the role and feature. This
            // happens, for example, when no row exists for the triple or when the given Id does
            // not match it.
            if (_db.ExecuteNonQuery(cmd) <= 0)
            {
                throw new ArgumentException(string.Format("Role feature is not updated successfully. Role Id : {0}, Feature Id : {1}", roleFeature.RoleId, roleFeature.FeatureId));
            }
        }

        /// <summary>
        /// Get the privileges for features 
        /// </summary>
        /// <param name="featureCodes">Feature codes</param>
        /// <returns>Privilege codes</returns>
        public string[] GetPrivilegesForFeatures(string[] featureCodes)
        {
            // A null or empty array throws before any SQL is built.
            if (featureCodes == null || featureCodes.Count() <= 0)
            {
                throw new ArgumentException(string.Format("Feature codes are null or empty."), "featureCodes");
            }

            // Builds one placeholder per code so the values are bound, not pasted into the SQL.
            // For three codes this gives "@featureCode0,@featureCode1,@featureCode2".
            StringBuilder innerQuery = new StringBuilder();
            for (int index = 0; index < featureCodes.Length; index++)
            {
                if (index > 0)
                {
                    innerQuery.Append(",");
                }
                innerQuery.Append("@featureCode" + index);
            }

            StringBuilder sb_SP = new StringBuilder();
            sb_SP.Append("Select FeaturePrivileges_PrivilegeCode from FeaturePrivileges where FeaturePrivileges_FeatureCode in ("
                + innerQuery.ToString() + ") ");

            Database _db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            System.Data.Common.DbCommand cmd = _db.DbProviderFactory.CreateCommand();

            cmd.CommandText = sb_SP.ToString();
            cmd.CommandType = CommandType.Text;

            for (int index = 0; index < featureCodes.Length; index++)
            {
                System.Data.Common.DbParameter parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@featureCode" + index;
                // A null entry is bound as an empty string, so it only matches a privilege row
                // whose feature code is empty.
                parameter.Value = featureCodes[index] ?? string.Empty;
                cmd.Parameters.Add(parameter);
            }

            List<string> privilegeCodes = new List<string>();
            IDataReader reader = null;

            try
            {
                reader = _db.ExecuteReader(cmd);

                // Repeated privilege codes are skipped with a linear List.Contains check, and
                // first-seen order is kept. For example, rows A, B, A give the result [A, B].
                while (reader.Read())
                {
                    if (privilegeCodes != null)
                    {
                        if (!privilegeCodes.Contains(reader["FeaturePrivileges_PrivilegeCode"].ToString()))
                        {
                            privilegeCodes.Add(reader["FeaturePrivileges_PrivilegeCode"].ToString());
                        }
                    }
                }
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            // If no rows match, an empty array is returned rather than null.
            return privilegeCodes.ToArray();
        }

        /// <summary>
        /// Get the active features for the role
        /// </summary>
        /// <param name="roleId">Role Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <returns>dictionary of role features by role feature id</returns>
        public Dictionary<string, RoleFeature> GetFeaturesForRole(string roleId, string tenantId)
        {
            // Both ids are required; the role is checked before the tenant.
            if (string.IsNullOrEmpty(roleId))
            {
                throw new ArgumentException(string.Format("Role ID is null or empty."), "roleId");
            }
            if (string.IsNullOrEmpty(tenantId))
            {
                throw new ArgumentException(string.Format("Tenant ID is null or empty."), "tenantId");
            }
            StringBuilder sb_SP = new StringBuilder();
            // Only rows with Status = 1 are returned, so deactivated assignments are left out.
            sb_SP.Append("select * from RoleFeature where RoleFeature_RoleID=@roleId and RoleFeature_TenantID=@tenantId and RoleFeature_Status=1 ");

            Database _db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            System.Data.Common.DbCommand cmd = _db.DbProviderFactory.CreateCommand();
            cmd.CommandText = sb_SP.ToString();
            cmd.CommandType = CommandType.Text;

            System.Data.Common.DbParameter parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@roleId";
            parameter.Value = roleId;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@tenantId";
            parameter.Value = tenantId;
            cmd.Parameters.Add(parameter);

            Dictionary<string, RoleFeature> featureList = new Dictionary<string, RoleFeature>();
            IDataReader reader = null;
            try
            {
                reader = _db.ExecuteReader(cmd);
                while (reader.Read())
                {
                    // A null DataScopeID column becomes an empty string through DBNull.ToString,
                    // which matches the write side's rule of storing an empty scope as null. The
                    // Status column is converted to bool.
                    RoleFeature feature = new RoleFeature() { Id = reader["RoleFeature_ID"].ToString(), TenantId = reader["RoleFeature_TenantID"].ToString(), RoleId = reader["RoleFeature_RoleID"].ToString(), FeatureId = reader["RoleFeature_FeatureID"].ToString(), DataScopeId = reader["RoleFeature_DataScopeID"].ToString(), Status = Convert.ToBoolean(reader["RoleFeature_Status"]) };
                    // Entries are keyed by the row id; Dictionary.Add would throw if the same id
                    // came back twice.
                    featureList.Add(feature.Id, feature);
                }
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            // A role with no active rows gives an empty dictionary, not null.
            return featureList;
        }
        /// <summary>
        /// Delete features for Role.
        /// </summary>
        /// <param name="roleId">Role Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="featureCodes">feature codes to remove</param>
        public void DeleteFeaturesForRole(string roleId, string tenantId, string[] featureCodes)
        {
            // The feature list is checked first, then the role, then the tenant.
            if (featureCodes == null || featureCodes.Count() <= 0)
            {
                throw new ArgumentException(string.Format("Feature Codes are null or empty."), "featureCodes");
            }
            if (string.IsNullOrEmpty(roleId))
            {
                throw new ArgumentException(string.Format("Role Id is null or empty."), "roleId");
            }
            if (string.IsNullOrEmpty(tenantId))
            {
                throw new ArgumentException(string.Format("Tenant Id is null or empty."), "tenantId");
            }

            StringBuilder innerQuery = new StringBuilder();
            for (int index = 0; index < featureCodes.Length; index++)
            {
                if (index > 0)
                {
                    innerQuery.Append(",");
                }
                innerQuery.Append("@featureCode" + index);
            }

            StringBuilder sb_SP = new StringBuilder();
            // The supplied codes are compared against RoleFeature_FeatureID for this role and
            // tenant, using one numbered placeholder per code, built as in
            // GetPrivilegesForFeatures.
            sb_SP.Append("delete RoleFeature where RoleFeature_RoleID=@roleId and RoleFeature_TenantID=@tenantId and RoleFeature_FeatureID in (" + innerQuery.ToString() + ")");

            Database _db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            System.Data.Common.DbCommand cmd = _db.DbProviderFactory.CreateCommand();
            cmd.CommandText = sb_SP.ToString();
            cmd.CommandType = CommandType.Text;

            System.Data.Common.DbParameter parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@roleId";
            parameter.Value = roleId;
            cmd.Parameters.Add(parameter);

            parameter = _db.DbProviderFactory.CreateParameter();
            parameter.ParameterName = "@tenantId";
            parameter.Value = tenantId;
            cmd.Parameters.Add(parameter);

            for (int index = 0; index < featureCodes.Length; index++)
            {
                parameter = _db.DbProviderFactory.CreateParameter();
                parameter.ParameterName = "@featureCode" + index;
                // A null code is bound as an empty string.
                parameter.Value = featureCodes[index] ?? string.Empty;
                cmd.Parameters.Add(parameter);
            }

            // The number of deleted rows is ignored, so codes that match nothing do not cause an
            // error.
            _db.ExecuteNonQuery(cmd);
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionStringName()
        {
            // Every method passes this fixed name to CelloDbFactory.CreateDataBase to choose its
            // connection.
            return "NorbeVexConnectionString";
        }
    }
}
