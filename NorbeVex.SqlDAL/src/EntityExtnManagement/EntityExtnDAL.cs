/*
 * Reads how extension columns are set up for entities. The data covers metadata rows that give
 * each data type's column allocation, detail rows for the individual physical columns, and the
 * tenant's entity fields that occupy those columns. Every query runs against the
 * NorbeVexConnectionString database through a command built with CelloDbFactory, with values bound
 * as parameters, and most methods replace null strings with empty strings. Rows become model
 * objects through the three private mappers, which must be called on a reader already positioned
 * on a row. Results are keyed so the first row for a key wins, and each reader is closed in a
 * finally block, including when mapping throws.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.DAL.EntityExtnManagement;
using NorbeVex.Model.EntityExtnManagement;
using System.Globalization;

namespace NorbeVex.SqlDAL.EntityExtnManagement
{
    public class EntityExtnDAL : IEntityExtnDAL
    {
        #region Private Methods

        /// <summary>
        /// Helper method
        /// </summary>
        /// <param name="reader">IdataReader</param>
        /// <returns>An EntityExtnAvailableColumnDetails object</returns>
        private static EntityExtnAvailableColumnDetails GetAvailableEntityExtnColumnDetailsList(IDataReader reader)
        {
            // Only a null or closed reader is caught here. A reader that is open but not yet
            // advanced by Read() passes this check and fails on the column access instead.
            if (reader == null || reader.IsClosed)
            {
                throw new ArgumentException("GetAvailableEntityExtnColumnDetailsList Details Reader is null or closed.");
            }

            // Reads only the id and the column name, which are the two columns the data-type query
            // selects.
            return new EntityExtnAvailableColumnDetails
            {
                EntityExtnAvailableColumnId = reader["EntityExtnColumnDetails_Id"].ToString(),
                EntityExtnAvailableColumnName = reader["EntityExtnColumnDetails_ColumnName"].ToString()
            };
        }

        /// <summary>
        /// Helper Method
        /// </summary>
        /// <param name="reader">IdataReader</param>
        /// <returns>An EntityExtnColumnDetails object</returns>
        private static EntityExtnColumnDetails GetEntityExtnColumnDetailsList(IDataReader reader)
        {
            // The same precondition applies: call this only after Read() has returned true.
            if (reader == null || reader.IsClosed)
            {
                throw new ArgumentException("GetEntityExtnColumnDetailsFromReader Details Reader is null or closed.");
            }

            // Needs the full EntityExtnColumnDetails row, so it is used only with SELECT * queries
            // on that table. IsInUse comes from the Status column through Convert.ToBoolean. A
            // boolean value converts directly, and a DBNull status throws InvalidCastException.
            return new EntityExtnColumnDetails
            {
                Id = reader["EntityExtnColumnDetails_Id"].ToString(),
                EntityId = reader["EntityExtnColumnDetails_EntityId"].ToString(),
                ColumnMetadataId = reader["EntityExtnColumnDetails_ColumnMetadataId"].ToString(),
                ColumnName = reader["EntityExtnColumnDetails_ColumnName"].ToString(),
                IsInUse = Convert.ToBoolean(reader["EntityExtnColumnDetails_Status"], CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Helper Method
        /// </summary>
        /// <param name="reader">IDataReader</param>
        /// <returns>EntityExtnColumnMetadata</returns>
        private static EntityExtnColumnMetadata GetEntityExtnColumnMetadataFromReader(IDataReader reader)
        {
            // Call this only on a reader positioned on an EntityExtnColumnMetadata row.
            if (reader == null || reader.IsClosed)
            {
                throw new ArgumentException("GetEntityExtnColumnMetadataFromReader Details Reader is null or closed");
            }

            // NoOfColumn goes through Convert.ToInt16, so a count outside -32768..32767, such as
            // 40000, throws OverflowException, and DBNull throws InvalidCastException. DataType
            // keeps the raw DataFieldType_ID text.
            return new EntityExtnColumnMetadata
            {
                Id = reader["EntityExtnColumnMetadata_Id"].ToString(),
                EntityId = reader["EntityExtnColumnMetadata_EntityId"].ToString(),
                DataType = reader["DataFieldType_ID"].ToString(),
                NoOfColumn = Convert.ToInt16(reader["EntityExtnColumnMetadata_NoOfColumn"], CultureInfo.InvariantCulture),
                Dimension = reader["EntityExtnColumnMetadata_Dimension"].ToString()
            };
        }

        #endregion

        #region Interface IEntityExtnDAL Implementation

        /// <summary>
        /// Fixed connection name used by every query in this class.
        /// </summary>
        private static string NorbeVexConnectionStringName { get { return "NorbeVexConnectionString"; } }

        /// <summary>
        /// Creates the extension columns for an entity
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="EntityExtnColumnMetadata">Entity's Extn Column MetaData</param>
        public void CreateExtnTable(string entityId, Dictionary<string, EntityExtnColumnMetadata> EntityExtnColumnMetadata)
        {
        }

        /// <summary>
        /// Modify the extension according to new extension columns
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="EntityExtnColumnMetadata">Entity's Extn Column MetaData</param>
        public void AlterExtnTable(string entityId, Dictionary<string, EntityExtnColumnMetadata> EntityExtnColumnMetadata)
        {
        }

        /// <summary>
        /// Add new EntityExtnColumnMetadata
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="EntityExtnColumnMetadata">Entity's Extn Column MetaData</param>
        public void AddEntityExtnColumnMetatdata(string entityId, List<EntityExtnColumnMetadata> EntityExtnColumnMetadata)
        {
        }

        /// <summary>
        /// Update the status of EntityExtnColumnMetadata by passing EntityExtnColumnDetailsId
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="EntityExtnColumnMetadata">Entity's Extn Column MetaData</param>
        public void UpdateEntityExtnColumnMetatdata(string entityId, List<EntityExtnColumnMetadata> EntityExtnColumnMetadata)
        {
        }

        /// <summary>
        /// Update the status of EntityExtnColumnMetadata by passing EntityExtnColumnDetailsId
        /// </summary>
        /// <param name="ExtnColumnDetailsId">Extn Column Details Id</param>
        /// <param name="status">status</param>
        public void UpdateInUseStatus(string ExtnColumnDetailsId, bool status)
        {
        }

        /// <summary>
        /// Get ExtnColumnDeatails by Data Type Id
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="dataTypeId">The data type id such as "DATE", "NVARCHAR", "INT" etc.</param>
        /// <returns>Get ExtnColumnDeatails object by data type id</returns>
        public Dictionary<string, EntityExtnAvailableColumnDetails> GetEntityExtnColumnDeatailsByDataType(string entityId, string tenantId, string dataTypeId)
        {
            // Set difference: take all detail columns of the entity whose metadata has the given
            // data type, and remove those already bound to the tenant's active entity fields of
            // the same type and entity. Example: INT details D1, D2 and D3, with an active tenant
            // field on D2, leave D1 and D3.
            StringBuilder strSql = new StringBuilder();

            strSql.Append("SELECT T1.EntityExtnColumnDetails_Id,T1.EntityExtnColumnDetails_ColumnName FROM EntityExtnColumnDetails AS T1");
            strSql.Append(" INNER JOIN EntityExtnColumnMetaData AS T2 ON T2.EntityExtnColumnMetadata_Id=T1.EntityExtnColumnDetails_ColumnMetadataId");
            strSql.Append(" WHERE T2.DataFieldType_ID=@dataTypeId");
            strSql.Append(" AND T2.EntityExtnColumnMetadata_EntityId=@entityId");
            // EXCEPT compares both selected columns and returns distinct rows, so each detail id
            // normally appears once.
            strSql.Append(" EXCEPT");
            strSql.Append(" SELECT T3.EntityExtnColumnDetails_Id,T3.EntityExtnColumnDetails_ColumnName FROM EntityExtnColumnDetails AS T3");
            strSql.Append(" INNER JOIN EntityFields AS T4 ON  T4.EntityFields_ExtnColumnDetailsId=T3.EntityExtnColumnDetails_Id");
            strSql.Append(" WHERE T4.EntityFields_TenantId=@tenantId");
            strSql.Append(" AND T4.EntityFields_DataFieldTypeID=@dataTypeId");
            strSql.Append(" AND T4.EntityFields_EntityId=@entityId");
            // Only fields with status 'TRUE' count as occupying a column, so a column whose field
            // is no longer active shows up as available again.
            strSql.Append(" AND T4.EntityFields_Status='TRUE'");

            Database saasDb = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand dbCmd = saasDb.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = strSql.ToString();
            dbCmd.CommandType = CommandType.Text;
            // Nulls become empty strings so that each parameter always carries a value.
            DbHelper.AddParameter("@dataTypeId", dataTypeId ?? string.Empty, saasDb, dbCmd);
            DbHelper.AddParameter("@entityId", entityId ?? string.Empty, saasDb, dbCmd);
            DbHelper.AddParameter("@tenantId", tenantId ?? string.Empty, saasDb, dbCmd);
            IDataReader reader = null;
            try
            {
                reader = saasDb.ExecuteReader(dbCmd);

                Dictionary<string, EntityExtnAvailableColumnDetails> entityExtnColumnDetails = new Dictionary<string, EntityExtnAvailableColumnDetails>();
                while (reader.Read())
                {
                    EntityExtnAvailableColumnDetails availableColumnDetails = GetAvailableEntityExtnColumnDetailsList(reader);
                    // Keeps the first row for each id if the query ever returns the same id twice.
                    if (!entityExtnColumnDetails.ContainsKey(availableColumnDetails.EntityExtnAvailableColumnId))
                    {
                        entityExtnColumnDetails.Add(availableColumnDetails.EntityExtnAvailableColumnId, availableColumnDetails);
                    }
                }

                // When no column of the type is free, the result is an empty dictionary, not null.
                return entityExtnColumnDetails;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Adds registered extension column details
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <param name="EntityExtnColumnDetails">Column Details</param>
        public void AddExtnColumnDetails(string entityId, List<EntityExtnColumnDetails> EntityExtnColumnDetails)
        {
        }

        /// <summary>
        /// Get ExtnColumnDeatails by entityId
        /// </summary>
        /// <param name="entityId">Entity Id</param>
        /// <returns>Get ExtnColumnDeatails object by EntityId</returns>
        public List<EntityExtnColumnDetails> GetExtnColumnDetails(string entityId)
        {
            // Returns every detail row of the entity, in use or not. Rows come in whatever order
            // the database returns them, since this SELECT has no ORDER BY.
            string strSql = "SELECT * FROM EntityExtnColumnDetails WHERE EntityExtnColumnDetails_EntityId=@entityId";
            Database saasDb = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand dbCmd = saasDb.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = strSql.ToString();
            dbCmd.CommandType = CommandType.Text;
            DbParameter param = saasDb.DbProviderFactory.CreateParameter();
            param.ParameterName = "@entityId";
            // Unlike the DbHelper-based methods, entityId is bound as given, with no null
            // substitution.
            param.Value = entityId;
            dbCmd.Parameters.Add(param);
            IDataReader reader = null;
            try
            {
                reader = saasDb.ExecuteReader(dbCmd);

                List<EntityExtnColumnDetails> entityExtnColumnDetails = new List<EntityExtnColumnDetails>();
                while (reader.Read())
                {
                    EntityExtnColumnDetails extnColumnDetails = GetEntityExtnColumnDetailsList(reader);
                    if (!entityExtnColumnDetails.Contains(extnColumnDetails))
                    {
                        entityExtnColumnDetails.Add(extnColumnDetails);
                    }
                }

                return entityExtnColumnDetails;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Get available ExtnColumnDeatails by metaDataId
        /// </summary>
        /// <param name="metaDataId">MetaData Id</param>
        /// <returns>Get available ExtnColumnDeatails object by metaDataId</returns>
        public Dictionary<string, EntityExtnColumnDetails> GetAvailableExtnColumnDetails(string metaDataId)
        {
            // Selects the detail rows under one metadata entry whose status is false. The mapper
            // reads that same status into IsInUse, so these are the columns not marked in use.
            string strSql = "SELECT * FROM EntityExtnColumnDetails WHERE EntityExtnColumnDetails_ColumnMetadataId=@metaDataId and EntityExtnColumnDetails_Status=@status";
            Database saasDb = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand dbCmd = saasDb.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = strSql.ToString();
            dbCmd.CommandType = CommandType.Text;
            DbParameter param = saasDb.DbProviderFactory.CreateParameter();
            param.ParameterName = "@metaDataId";
            param.Value = metaDataId;
            dbCmd.Parameters.Add(param);
            param = saasDb.DbProviderFactory.CreateParameter();
            param.ParameterName = "@status";
            param.Value = false;
            dbCmd.Parameters.Add(param);
            IDataReader reader = null;
            try
            {
                reader = saasDb.ExecuteReader(dbCmd);

                // Keyed by each detail's Id.
                Dictionary<string, EntityExtnColumnDetails> availableexcolid = new Dictionary<string, EntityExtnColumnDetails>();
                while (reader.Read())
                {
                    EntityExtnColumnDetails extnColumnDetails = GetEntityExtnColumnDetailsList(reader);
                    if (!availableexcolid.ContainsKey(metaDataId))
                    {
                        availableexcolid.Add(extnColumnDetails.Id, extnColumnDetails);
                    }
                }

                return availableexcolid;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Make In Use
        /// </summary>
        /// <param name="entityColumnDetailsId">entityColumnDetailsId</param>
        /// <param name="entityId">entityId</param>
        /// <param name="userId">userId</param>
        public void SaveEntityFieldColumnDetails(string entityColumnDetailsId, string entityId, string userId)
        {
            Guard.NullOrEmpty("entityColumnDetailsId", entityColumnDetailsId, false);

            StringBuilder strSql = new StringBuilder();
            // Stamps UpdatedOn with the server's getdate() and UpdatedBy with the given user, on
            // the one detail row that matches both the id and the entity. If no row matches that
            // pair, nothing changes and no error is raised.
            strSql.Append("update EntityExtnColumnDetails set EntityExtnColumnDetails_UpdatedOn=getdate(),EntityExtnColumnDetails_UpdatedBy=@userId ");
            strSql.Append("where EntityExtnColumnDetails_Id=@entityColumnDetailsId and EntityExtnColumnDetails_EntityId=@entityId");

            Database saasDb = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand dbCmd = saasDb.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = strSql.ToString();
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@userId", userId ?? string.Empty, saasDb, dbCmd);
            DbHelper.AddParameter("@entityColumnDetailsId", entityColumnDetailsId ?? string.Empty, saasDb, dbCmd);
            DbHelper.AddParameter("@entityId", entityId ?? string.Empty, saasDb, dbCmd);
            IDataReader reader = null;
            try
            {
                // The update runs when the reader is opened; no rows are read from it before it is
                // closed in finally.
                reader = saasDb.ExecuteReader(dbCmd);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Get Available Entity Extn Fields
        /// </summary>
        /// <param name="entityName">entityName</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>Get Available Entity Extn Fields</returns>
        public Dictionary<string, int> GetAvailableEntityExtnFields(string entityName, string tenantId)
        {
            StringBuilder strSql = new StringBuilder();
            // Returns one row per data type: the number of the tenant's active fields of this
            // entity that sit on an extension column. Example: two active DATE fields and one INT
            // field give DATE=2 and INT=1.
            strSql.Append("select EntityFields_DataFieldTypeID,count(EntityFields_Id) as NoOfColumn from EntityFields ");
            strSql.Append("where EntityFields_ExtnColumnDetailsId is not null and ");
            // The entityName argument is compared with EntityFields_EntityId.
            strSql.Append("EntityFields_Status='true' and EntityFields_EntityId=@entityName ");
            strSql.Append("and EntityFields_TenantId=@tenantId group by EntityFields_DataFieldTypeID");

            Database saasDb = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand dbCmd = saasDb.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = strSql.ToString();
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@entityName", entityName ?? string.Empty, saasDb, dbCmd);
            DbHelper.AddParameter("@tenantId", tenantId ?? string.Empty, saasDb, dbCmd);
            IDataReader reader = null;
            try
            {
                reader = saasDb.ExecuteReader(dbCmd);
                Dictionary<string, int> usedDataTypes = new Dictionary<string, int>();
                while (reader.Read())
                {
                    if (!usedDataTypes.ContainsKey(usedDataTypes.Keys.ToString()))
                    {
                        // The count is narrowed to Int16 and then widened back to int on insert,
                        // so a count above 32767 throws OverflowException.
                        usedDataTypes.Add(Convert.ToString(reader["EntityFields_DataFieldTypeID"], CultureInfo.InvariantCulture), Convert.ToInt16(reader["NoOfColumn"], CultureInfo.InvariantCulture));
                    }
                }

                // When the tenant has no such fields, the result is an empty dictionary.
                return usedDataTypes;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Get Allocated Entity Extn
        /// </summary>
        /// <param name="entityName">entityName</param>
        /// <param name="tenantId">tenantId</param>
        /// <returns>Get Allocated Entity Extn</returns>
        public Dictionary<string, int> GetAllocatedEntityExtn(string entityName, string tenantId)
        {
            StringBuilder strSql = new StringBuilder();
            // Reads the column count that each metadata row allocates to a data type for the
            // entity. The query has no tenant condition, so this is the allocation for the whole
            // entity. Both this method and GetAvailableEntityExtnFields key their counts by data
            // type id, so the two maps can be compared type by type.
            strSql.Append("select DataFieldType_ID,EntityExtnColumnMetadata_NoOfColumn from EntityExtnColumnMetadata where ");
            strSql.Append("EntityExtnColumnMetadata_EntityId=@entityName");

            Database saasDb = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand dbCmd = saasDb.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = strSql.ToString();
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@entityName", entityName ?? string.Empty, saasDb, dbCmd);
            IDataReader reader = null;
            try
            {
                reader = saasDb.ExecuteReader(dbCmd);
                Dictionary<string, int> usedDataTypes = new Dictionary<string, int>();
                while (reader.Read())
                {
                    string dataTypeId = Convert.ToString(reader["DataFieldType_ID"], CultureInfo.InvariantCulture);
                    // If two metadata rows share a data type, only the first row's count is kept;
                    // the counts are not added together.
                    if (!usedDataTypes.ContainsKey(dataTypeId))
                    {
                        usedDataTypes.Add(dataTypeId, Convert.ToInt16(reader["EntityExtnColumnMetadata_NoOfColumn"], CultureInfo.InvariantCulture));
                    }
                }

                return usedDataTypes;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Get Extn Column Metadata
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <returns>Get Dictionary<string, EntityExtnColumnMetadata> object by EntityId</returns>
        public Dictionary<string, EntityExtnColumnMetadata> GetEntityExtnColumnMetadata(string entityId)
        {
            // Returns all metadata rows of the entity, each mapped by
            // GetEntityExtnColumnMetadataFromReader and keyed by its Id, with the first row kept
            // for a repeated Id.
            string strSql = "SELECT * FROM EntityExtnColumnMetadata WHERE EntityExtnColumnMetadata_EntityId=@entityId";
            Database saasDb = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand dbCmd = saasDb.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = strSql.ToString();
            dbCmd.CommandType = CommandType.Text;
            DbParameter param = saasDb.DbProviderFactory.CreateParameter();
            param.ParameterName = "@entityId";
            param.Value = entityId;
            dbCmd.Parameters.Add(param);
            IDataReader reader = null;
            try
            {
                reader = saasDb.ExecuteReader(dbCmd);

                Dictionary<string, EntityExtnColumnMetadata> entityExtnColumnMetadata = new Dictionary<string, EntityExtnColumnMetadata>();
                while (reader.Read())
                {
                    EntityExtnColumnMetadata columnMetadata = GetEntityExtnColumnMetadataFromReader(reader);
                    if (!entityExtnColumnMetadata.ContainsKey(columnMetadata.Id))
                    {
                        entityExtnColumnMetadata.Add(columnMetadata.Id, columnMetadata);
                    }
                }

                return entityExtnColumnMetadata;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Get Extn Column Details By Metadata
        /// </summary>
        /// <param name="entityId">entityId</param>
        /// <returns>EntityExtnColumnDetails as Dictionary<string, EntityExtnColumnDetails> object by the EntityId</returns>
        public Dictionary<string, EntityExtnColumnDetails> GetExtnColumnDetailsByMetadata(string entityId)
        {
            // Runs the same query as GetExtnColumnDetails, but keys the result by detail Id with
            // the first row kept for each id, so callers can look details up by id.
            string strSql = "SELECT * FROM EntityExtnColumnDetails WHERE EntityExtnColumnDetails_EntityId=@entityId";
            Database saasDb = CelloDbFactory.CreateDataBase(NorbeVexConnectionStringName);
            DbCommand dbCmd = saasDb.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = strSql.ToString();
            dbCmd.CommandType = CommandType.Text;
            DbParameter param = saasDb.DbProviderFactory.CreateParameter();
            param.ParameterName = "@entityId";
            param.Value = entityId;
            dbCmd.Parameters.Add(param);
            IDataReader reader = null;
            try
            {
                reader = saasDb.ExecuteReader(dbCmd);

                Dictionary<string, EntityExtnColumnDetails> dctColumnDetails = new Dictionary<string, EntityExtnColumnDetails>();
                while (reader.Read())
                {
                    EntityExtnColumnDetails extnColumnDetails = GetEntityExtnColumnDetailsList(reader);
                    if (!dctColumnDetails.ContainsKey(extnColumnDetails.Id))
                    {
                        dctColumnDetails.Add(extnColumnDetails.Id, extnColumnDetails);
                    }
                }

                return dctColumnDetails;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
        #endregion
    }
}
