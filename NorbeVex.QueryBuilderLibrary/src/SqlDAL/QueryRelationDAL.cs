/*
 * Reads and writes rows of the QueryRelations table, each row linking a parent query to a related
 * query. Every method follows the same steps: it builds the SQL text, opens a Database from
 * CelloDbFactory using the fixed connection string name and the current UserIdentity.TenantID,
 * adds named parameters with DbHelper, and executes. Rows are also filtered by the tenantId
 * argument or the relation's TenantId, which is a separate value from the tenant used to open the
 * database. On write, VariableMappings are serialized to XML and the enum fields are stored by
 * name; GetQueryRelationFromReader reverses both when it reads a row.
 */
using System;
using System.Collections.Generic;
using System.Data;

using NorbeVex.Library;
using NorbeVex.QueryBuilderLibrary.DAL;
using NorbeVex.QueryBuilderLibrary.Model;
using NorbeVex.Library.Helpers;
using System.Data.Common;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.QueryBuilderLibrary.Services;

namespace NorbeVex.QueryBuilderLibrary.SqlDAL
{
    public class QueryRelationDAL : IQueryRelationDAL
    {
        /// <summary>
        /// Checks the name of the duplication relation.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="parentQueryId">The parent query id.</param>
        /// <param name="id">The id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public bool CheckDuplicationRelationName(string name, string parentQueryId, string id, string tenantId)
        {
            // Counts relations with the same name under the same parent and tenant, so names only
            // have to be unique within one parent query.
            string sqlCmd = "SELECT COUNT(*) FROM QueryRelations WHERE Name = @name AND TenantId = @tenantId AND ParentQueryId = @parentQueryId";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName(), NorbeVex.Library.UserIdentity.TenantID);
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            // A non-empty id leaves that row out of the count, so an existing relation that keeps
            // its own name is not reported as a duplicate of itself. A null or empty id counts
            // every row, as for a new relation.
            if (!string.IsNullOrEmpty(id))
            {
                sqlCmd += " AND Id != @id";
                DbHelper.AddParameter("@id", id, database, dbCommand);
            }

            DbHelper.AddParameter("@name", name, database, dbCommand);
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            DbHelper.AddParameter("@parentQueryId", parentQueryId, database, dbCommand);
            // Parameters are matched by name, so adding them before the text is set, and in any
            // order, makes no difference.
            dbCommand.CommandText = sqlCmd;
            // ExecuteScalar's count goes through Convert.ToInt32, and any count above zero means
            // the name is taken.
            return System.Convert.ToInt32(database.ExecuteScalar(dbCommand)) > 0;
        }

        /// <summary>
        /// Gets the query relations.
        /// </summary>
        /// <param name="parentQueryId">The parent query id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, QueryRelation> GetQueryRelations(string parentQueryId, string tenantId)
        {
            string sqlCmd = "SELECT * FROM QueryRelations WHERE TenantId = @tenantId AND ParentQueryId = @parentQueryId";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName(), NorbeVex.Library.UserIdentity.TenantID);
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sqlCmd;
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            DbHelper.AddParameter("@parentQueryId", parentQueryId, database, dbCommand);
            // When no rows match, the result is an empty dictionary, not null.
            Dictionary<string, QueryRelation> queryRelations = null;
            using (IDataReader reader = database.ExecuteReader(dbCommand))
            {
                queryRelations = new Dictionary<string, QueryRelation>();
                while (reader.Read())
                {
                    QueryRelation queryRelation = this.GetQueryRelationFromReader(reader);
                    // Results are keyed by relation Id; two rows with the same Id would make Add
                    // throw.
                    queryRelations.Add(queryRelation.Id, queryRelation);
                }
            }
            return queryRelations;
        }


        /// <summary>
        /// Gets the query relation.
        /// </summary>
        /// <param name="queryRelationId">The query relation id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public QueryRelation GetQueryRelation(string queryRelationId, string tenantId)
        {
            string sqlCmd = "SELECT * FROM QueryRelations WHERE TenantId = @tenantId AND Id = @queryRelationId";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName(), NorbeVex.Library.UserIdentity.TenantID);
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sqlCmd;
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            DbHelper.AddParameter("@queryRelationId", queryRelationId, database, dbCommand);
            using (IDataReader reader = database.ExecuteReader(dbCommand))
            {
                // Only the first matching row is read. Returning inside the using block still
                // disposes the reader, and null means no relation with that Id exists for the
                // tenant.
                if (reader.Read())
                {
                    return this.GetQueryRelationFromReader(reader);
                }
            }
            return null;
        }


        /// <summary>
        /// Adds the query relation.
        /// </summary>
        /// <param name="queryRelation">The query relation.</param>
        public void AddQueryRelation(QueryRelation queryRelation)
        {
            // Id is not supplied in the insert, and this method does not set queryRelation.Id
            // afterwards.
            string sqlCmd = "INSERT INTO QueryRelations (Name,Description,TenantId,ParentQueryId,RelatedQueryId,VariableMappings,RelationType,RenderMode,RenderArea) ";
            sqlCmd += " VALUES (@name,@description,@tenantId,@parentQueryId,@relatedQueryId,@variableMappings,@relationType,@renderMode,@renderArea)";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName(), NorbeVex.Library.UserIdentity.TenantID);
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sqlCmd;
            DbHelper.AddParameter("@name", queryRelation.Name, database, dbCommand);
            DbHelper.AddNullableStringParameter("@description", queryRelation.Description, database, dbCommand, true);
            DbHelper.AddParameter("@tenantId", queryRelation.TenantId, database, dbCommand);
            DbHelper.AddParameter("@parentQueryId", queryRelation.ParentQueryId, database, dbCommand);
            DbHelper.AddParameter("@relatedQueryId", queryRelation.RelatedQueryId, database, dbCommand);
            // VariableMappings are stored as XML text, and GetQueryRelationFromReader reads them
            // back with the same serializer.
            DbHelper.AddParameter("@variableMappings", CelloXmlSerializer.Serialize(queryRelation.VariableMappings), database, dbCommand);
            // Enums are stored by name via ToString, so renaming an enum member breaks the reading
            // of rows saved under the old name.
            DbHelper.AddParameter("@relationType", queryRelation.RelationType.ToString(), database, dbCommand);
            DbHelper.AddParameter("@renderMode", queryRelation.RenderMode.ToString(), database, dbCommand);
            DbHelper.AddParameter("@renderArea", queryRelation.RenderArea.ToString(), database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
        }


        /// <summary>
        /// Updates the query relation.
        /// </summary>
        /// <param name="queryRelation">The query relation.</param>
        public void UpdateQueryRelation(QueryRelation queryRelation)
        {
            string sqlCmd = "UPDATE QueryRelations ";
            // TenantId and ParentQueryId are not in the SET list, so an update cannot move a
            // relation to another tenant or parent query.
            sqlCmd += " SET Name=@name,Description=@description,RelatedQueryId=@relatedQueryId,VariableMappings=@variableMappings,RelationType=@relationType,RenderMode=@renderMode,RenderArea=@renderArea";
            // The row must match both Id and TenantId. If nothing matches, nothing changes, and
            // because the ExecuteNonQuery result is ignored no error is raised.
            sqlCmd += " WHERE Id=@id AND TenantId=@tenantId";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName(), NorbeVex.Library.UserIdentity.TenantID);
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sqlCmd;
            DbHelper.AddParameter("@tenantId", queryRelation.TenantId, database, dbCommand);
            DbHelper.AddParameter("@id", queryRelation.Id, database, dbCommand);
            DbHelper.AddParameter("@name", queryRelation.Name, database, dbCommand);
            DbHelper.AddNullableStringParameter("@description", queryRelation.Description, database, dbCommand, true);
            DbHelper.AddParameter("@relatedQueryId", queryRelation.RelatedQueryId, database, dbCommand);
            DbHelper.AddParameter("@variableMappings", CelloXmlSerializer.Serialize(queryRelation.VariableMappings), database, dbCommand);
            DbHelper.AddParameter("@relationType", queryRelation.RelationType.ToString(), database, dbCommand);
            DbHelper.AddParameter("@renderMode", queryRelation.RenderMode.ToString(), database, dbCommand);
            DbHelper.AddParameter("@renderArea", queryRelation.RenderArea.ToString(), database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes the query relation.
        /// </summary>
        /// <param name="queryRelationId">The query relation id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public void DeleteQueryRelation(string queryRelationId, string tenantId)
        {
            // Removes at most the one relation with this Id for the tenant. An Id that does not
            // match just affects no rows.
            string sqlCmd = "DELETE FROM QueryRelations WHERE TenantId = @tenantId AND Id = @queryRelationId";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName(), NorbeVex.Library.UserIdentity.TenantID);
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sqlCmd;
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            DbHelper.AddParameter("@queryRelationId", queryRelationId, database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Deletes the query relation by parent query id.
        /// </summary>
        /// <param name="parentQueryId">The parent query id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public void DeleteQueryRelationByParentQueryId(string parentQueryId, string tenantId)
        {
            // Removes every relation whose parent is the given query for the tenant. Rows that
            // only name the query as RelatedQueryId are left in place.
            string sqlCmd = "DELETE FROM QueryRelations WHERE TenantId = @tenantId AND ParentQueryId = @parentQueryId";
            Database database = CelloDbFactory.CreateDataBase(GetConnectionStringName(), NorbeVex.Library.UserIdentity.TenantID);
            DbCommand dbCommand = database.DbProviderFactory.CreateCommand();
            dbCommand.CommandText = sqlCmd;
            DbHelper.AddParameter("@tenantId", tenantId, database, dbCommand);
            DbHelper.AddParameter("@parentQueryId", parentQueryId, database, dbCommand);
            database.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionStringName()
        {
            // Every method in this class uses this one fixed connection string name.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Gets the query relation from reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        private QueryRelation GetQueryRelationFromReader(IDataReader reader)
        {
            // Column names here must match the table exactly. Required columns use ToString, so a
            // database NULL becomes an empty string. Description and VariableMappings go through
            // ToNullableString, and the three enum columns are parsed back from the names written
            // by Add and Update.
            return new QueryRelation
            {
                Id = reader["Id"].ToString(),
                Name = reader["Name"].ToString(),
                Description = reader.ToNullableString("Description"),
                TenantId = reader["TenantId"].ToString(),
                ParentQueryId = reader["ParentQueryId"].ToString(),
                RelatedQueryId = reader["RelatedQueryId"].ToString(),
                RelationType = reader.ToEnum<QueryRelationType>("RelationType"),
                RenderMode = reader.ToEnum<QueryRenderMode>("RenderMode"),
                RenderArea = reader.ToEnum<QueryRenderArea>("RenderArea"),
                VariableMappings = CelloXmlSerializer.Deserialize<Dictionary<string, string>>(reader.ToNullableString("VariableMappings"))
            };
        }
    }
}
