/*
 * Reads and writes text-query source rows in the RPT_Source table, always scoped to one tenant.
 * GetSource and GetAllSources run parameterised SELECT statements and map each row into a
 * TableTextDataSource. AddSource and UpdateSource bind the source object's fields as parameters to
 * the statement text held in Query, then run it. GetAllSources filters on this instance's
 * SourceType, and AddSource writes the same value. Rows added through this class are therefore the
 * ones GetAllSources lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Library.Utilities;


namespace NorbeVex.Reporting.DataSources.DAL
{
    /// <summary>
    /// Implements the SQL Text DAL for data source.
    /// </summary>
    public partial class TextDataSourceDALImpl : ITextDataSourceDAL, IDataSource
    {
        #region ITextDataSourceDAL Members
        /// <summary>
        /// Gets the text source.
        /// </summary>
        /// <param name="sourceId">The source id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Model.IObjectSource GetSource(String sourceId, String tenantId)
        {
            // Both identifiers are required because both appear in the WHERE clause. A null for
            // either throws ArgumentNullException before any database work.
            if (sourceId == null)
                throw new ArgumentNullException("sourceId");

            if (tenantId == null)
                throw new ArgumentNullException("tenantId");

            // The object is created up front but only returned once a matching row has filled it.
            // When there is no match the method returns null instead.
            Model.TableTextDataSource sourceObj = new Model.TableTextDataSource();

            String strQry = @"SELECT Name, Description, CreatedBy, Query, CreatedDate,
                              UpdatedBy, UpdatedDate, SourceTypeId  from RPT_Source
                              where SourceId = @SourceId and TenantId = @TenantId";


            using (DbCommand cmd = SecurityManagementDataHelper.DBHelper.GetSqlStatementWrapper(strQry))
            {
                DbHelper.AddParameter(cmd, "@SourceId", sourceId);
                DbHelper.AddParameter(cmd, "@TenantId", tenantId);

                using (DbDataReader rdr = SecurityManagementDataHelper.DBHelper.ExecuteReader(cmd))
                {
                    // Only the first row is read. If the reader is empty the method returns null
                    // rather than a blank object, so callers must check for null.
                    if (rdr.Read())
                    {
                        sourceObj.SourceId = sourceId;
                        sourceObj.TenantId = tenantId;
                        // DBNull.ToString() yields an empty string, so NULL text columns come back
                        // as "" rather than null.
                        sourceObj.SourceName = rdr["Name"].ToString();
                        sourceObj.Description = rdr["Description"].ToString();
                        // The direct cast needs a non-NULL CreatedDate, since casting DBNull.Value
                        // to DateTime throws InvalidCastException.
                        sourceObj.CreatedDate = (DateTime)rdr["CreatedDate"];
                        sourceObj.CreatedBy = rdr["CreatedBy"].ToString();
                        sourceObj.UpdatedBy = rdr["UpdatedBy"].ToString();
                        // A NULL UpdatedDate maps to DateTime.MinValue, so a source that was never
                        // updated shows MinValue instead of throwing.
                        sourceObj.UpdatedDate = rdr["UpdatedDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)rdr["UpdatedDate"];
                        sourceObj.Query = rdr["Query"].ToString();
                        // The type is read from the row here. GetAllSources sets it from
                        // SourceType instead, because its filter already fixes the type.
                        sourceObj.SourceTypeId = rdr["SourceTypeId"].ToString();
                    }
                    else
                        return null;
                }
            }
            return sourceObj;
        }

        /// <summary>
        /// Gets the list of all text sources
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public Dictionary<string, Model.IObjectSource> GetAllSources(string tenantId)
        {
            if( tenantId == null)
                throw new ArgumentNullException( "tenantId" );
                
            Dictionary<string, Model.IObjectSource> result = new Dictionary<string, Model.IObjectSource>();

            String strQry = @"SELECT SourceId, Name, Description, CreatedBy, Query, CreatedDate,
                              UpdatedBy, UpdatedDate from RPT_Source where SourceTypeId = @SourceTypeId and TenantId = @TenantId";

            using (DbCommand cmd = DbHelper.GetSqlStatementWrapper(strQry))
            {
                // Restricting to this.SourceType keeps rows of other source types in RPT_Source
                // out of the result.
                DbHelper.AddParameter(cmd, "@SourceTypeId", this.SourceType);
                DbHelper.AddParameter(cmd, "@TenantId", tenantId);

                using (DbDataReader rdr = DbHelper.ExecuteReader(cmd))
                {
                    while (rdr.Read())
                    {
                        Model.TableTextDataSource sourceObj = new Model.TableTextDataSource();

                        sourceObj.SourceId = rdr["SourceId"].ToString();

                        sourceObj.TenantId = tenantId;
                        sourceObj.SourceName = rdr["Name"].ToString();
                        sourceObj.Description = rdr["Description"].ToString();
                        sourceObj.CreatedDate = (DateTime)rdr["CreatedDate"];
                        sourceObj.CreatedBy = rdr["CreatedBy"].ToString();
                        sourceObj.UpdatedBy = rdr["UpdatedBy"].ToString();
                        sourceObj.UpdatedDate = rdr["UpdatedDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)rdr["UpdatedDate"];
                        sourceObj.Query = rdr["Query"].ToString();
                        sourceObj.SourceTypeId = SourceType;

                        // The result is keyed by SourceId. Dictionary.Add throws ArgumentException
                        // if two rows return the same SourceId.
                        result.Add(sourceObj.SourceId, sourceObj);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the text source
        /// </summary>
        /// <param name="newSource"></param>
        /// <returns></returns>
        public string AddSource(Model.IObjectSource newSource)
        {
            String strQry = Query.AddTextSourceString;

            // Only TenantId is validated. A null newSource fails here with NullReferenceException,
            // not ArgumentNullException.
            if (newSource.TenantId == null)
                throw new ArgumentException("tenantId cannot be null", "newSource");

            using (DbCommand cmd = SecurityManagementDataHelper.DBHelper.GetSqlStatementWrapper(strQry))
            {
                // The "as" cast gives null when newSource is not a TableTextDataSource, and the
                // next line then throws NullReferenceException.
                Model.TableTextDataSource textSource = newSource as Model.TableTextDataSource;

                DbHelper.AddParameter(cmd, "@SourceId", textSource.SourceId);
                DbHelper.AddParameter(cmd, "@TenantId", SetDefault(textSource.TenantId, null));
                DbHelper.AddParameter(cmd, "@Name", SetDefault(textSource.SourceName));
                DbHelper.AddParameter(cmd, "@Description", SetDefault(textSource.Description), DbType.String);
                // The stored type comes from this instance, not from the passed object. A row
                // added here is then matched by GetAllSources's filter.
                DbHelper.AddParameter(cmd, "@SourceTypeId", this.SourceType);
                DbHelper.AddParameter(cmd, "@CreatedBy", SetDefault(textSource.CreatedBy));
                DbHelper.AddParameter(cmd, "@Query", SetDefault(textSource.Query));

                DbHelper.RunSql(cmd);

                // No identifier is generated here. The caller-supplied SourceId is returned as is.
                return textSource.SourceId;
            }
        }

        /// <summary>
        /// Updates the text source
        /// </summary>
        /// <param name="updatedSource"></param>
        /// <returns></returns>
        public int UpdateSource(Model.IObjectSource updatedSource)
        {
            String strQry = Query.UpdateTextSourceString;

            using (DbCommand cmd = SecurityManagementDataHelper.DBHelper.GetSqlStatementWrapper(strQry))
            {
                // As in AddSource, an object of another IObjectSource type becomes null and fails
                // on the next line.
                Model.TableTextDataSource textSource = updatedSource as Model.TableTextDataSource;

                DbHelper.AddParameter(cmd, "@SourceId", textSource.SourceId);
                DbHelper.AddParameter(cmd, "@TenantId", SetDefault(textSource.TenantId, null));
                DbHelper.AddParameter(cmd, "@Name", SetDefault(textSource.SourceName));
                DbHelper.AddParameter(cmd, "@Description", SetDefault(textSource.Description), DbType.String);
                // Unlike AddSource, this binds UpdatedBy instead of CreatedBy and passes no
                // SourceTypeId parameter.
                DbHelper.AddParameter(cmd, "@UpdatedBy", SetDefault(textSource.UpdatedBy));
                DbHelper.AddParameter(cmd, "@Query", SetDefault(textSource.Query));

                return DbHelper.RunSqlAndReturnRows(cmd);
            }
        }
        #endregion
    }
}
