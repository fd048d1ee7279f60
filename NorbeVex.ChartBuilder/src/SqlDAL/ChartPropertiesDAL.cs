/*
 * Reads and writes chart configuration held in SQL Server tables: properties, sections, the
 * mappings that link a property to a section for a tenant, and per-chart property values. Each
 * public method builds its SQL as StringBuilder fragments on a FetchQuery, InsertQuery,
 * UpdateQuery or DeleteQuery with named parameters. It then runs that query through a new DBAccess
 * while Context privilege elevation is on, and clears the elevation in a finally block. Read
 * methods turn rows into model objects through private reader mappers and gather them into
 * dictionaries that keep the first row seen for each key. GetChartsProperties and
 * GetChartPropertyValues also return rows whose chart or tenant id is NULL, and order their rows
 * so tenant-specific rows come first.
 */
using NorbeVex.ChartBuilder.DAL;
using NorbeVex.ChartBuilder.Model;
using NorbeVex.DAL;
using NorbeVex.Library;
using System;
using System.Collections.Generic;
using System.Text;

namespace NorbeVex.ChartBuilder.SqlDAL
{
    /// <summary>
    /// Implements IChartPropertiesDAL for one connection string. The class has no fields, so every
    /// call builds its own query and DBAccess, and an instance carries no state from one call to
    /// the next.
    /// </summary>
    public class ChartPropertiesDAL : IChartPropertiesDAL
    {
        #region IChartPropertiesDAL Members
        /// <summary>
        /// Gets the charts properties.
        /// </summary>
        /// <param name="chartIds">The chart ids.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, Dictionary<string, ChartPropertyValues>>> GetChartsProperties(string[] chartIds, string tenantId)
        {
            // Builds the column list and the three inner joins. A value row reaches its
            // section-property mapping through SectionPropertyId, and through that mapping reaches
            // the property and the section. A value whose mapping, property or section row is
            // missing is therefore dropped from the result.
            StringBuilder selectQuery = new StringBuilder();
            selectQuery.Append("SELECT ChartPropertyValues.ChartPropertyValues_ChartId,ChartPropertyValues.ChartPropertyValues_SectionPropertyId,ChartPropertyValues.ChartPropertyValues_Value, ");
            selectQuery.Append("ChartPropertyValues.ChartPropertyValues_TenantId,ChartProperty.ChartProperty_Id,ChartSections.ChartSections_Id,ChartProperty.ChartProperty_PropertyName,ChartSections.ChartSections_SectionName ");
            selectQuery.Append(" FROM ChartPropertyValues ");
            selectQuery.Append(" INNER JOIN ChartSectionProperties ON ChartPropertyValues.ChartPropertyValues_SectionPropertyId= ChartSectionProperties.ChartSectionProperties_Id ");
            selectQuery.Append(" INNER JOIN ChartProperty ON ChartSectionProperties.ChartSectionProperties_PropertyId = ChartProperty.ChartProperty_Id ");
            selectQuery.Append(" INNER JOIN ChartSections ON ChartSectionProperties.ChartSectionProperties_SectionId = ChartSections.ChartSections_Id ");

            // The FetchQuery must exist before the filter text is finished, because
            // GetInClauseParameters registers @chartId0, @chartId1 and so on directly on this
            // query object while it builds the IN list.
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName()) { SelectCondition = selectQuery };
            selectQuery = new StringBuilder();
            // Rows with a NULL chart id pass next to the listed ids, so they come back on every
            // call. If chartIds is null or empty, the list becomes the literal '', and then only
            // NULL-chart rows and rows whose id is an empty string match.
            selectQuery.Append(" (ChartPropertyValues.ChartPropertyValues_ChartId IS NULL OR ChartPropertyValues.ChartPropertyValues_ChartId IN (" + GetInClauseParameters(fetchQuery, "@chartId", chartIds) + "))");
            // The tenant test is applied twice, once to the value row and once to its mapping row.
            // In both cases a NULL tenant passes, so rows shared by all tenants are returned along
            // with the caller's own rows.
            selectQuery.Append(" AND (ChartPropertyValues.ChartPropertyValues_TenantId IS NULL OR ChartPropertyValues.ChartPropertyValues_TenantId=@tenantId) ");
            selectQuery.Append(" AND (ChartSectionProperties.ChartSectionProperties_TenantId IS NULL OR ChartSectionProperties.ChartSectionProperties_TenantId=@tenantId)");
            // @status is bound to true, so inactive properties, values and sections are all
            // filtered out. Value rows switched off by DeactivateChartPropertyValues stop
            // appearing here.
            selectQuery.Append(" AND ChartProperty.ChartProperty_Status=@status ");
            selectQuery.Append(" AND ChartPropertyValues.ChartPropertyValues_Status =@status AND ChartSections.ChartSections_Status=@status ");
            // SQL Server sorts NULL as the lowest value, so the descending tenant order puts
            // tenant-specific rows before NULL-tenant rows inside each section name. The loop
            // below keeps only the first row for each property, so a tenant's own value wins over
            // the shared one when both exist for the same chart key.
            selectQuery.Append(" ORDER BY ChartSections.ChartSections_SectionName DESC,ChartPropertyValues.ChartPropertyValues_TenantId DESC");
            fetchQuery.FilterCondition = selectQuery;
            // The filter uses @tenantId twice, but it is bound once. Both occurrences use the same
            // value.
            fetchQuery.AddParameter("@tenantId", tenantId);
            fetchQuery.AddParameter("@status", true);
            System.Data.IDataReader dataReader = null;
            try
            {
                // The DBAccess tenant comes from UserIdentity.TenantID, separately from the
                // tenantId argument bound into the query text.
                DBAccess dbaccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                // Elevation starts only after the query is fully built. The finally block clears
                // it whether ExecuteReader and the reading loop succeed or throw.
                Context.ElevatePrivilege();
                dataReader = dbaccess.ExecuteReader(fetchQuery);

                // The result is nested three levels: chart id, then section id, then property id.
                // The chart and section keys are the flat strings from the row, where a NULL chart
                // id reads as an empty string. The property key is the upper-cased copy held on
                // Property.
                Dictionary<string, Dictionary<string, Dictionary<string, ChartPropertyValues>>> chartPropertyValuesDictionary =
                    new Dictionary<string, Dictionary<string, Dictionary<string, ChartPropertyValues>>>();
                while (dataReader.Read())
                {
                    ChartPropertyValues chartPropertyValues = GetChartPropertyValuesFromReader(dataReader);

                    if (chartPropertyValues != null)
                    {
                        if (!chartPropertyValuesDictionary.ContainsKey(chartPropertyValues.ChartId))
                        {
                            chartPropertyValuesDictionary.Add(chartPropertyValues.ChartId, new Dictionary<string, Dictionary<string, ChartPropertyValues>>());
                        }
                        // The inner dictionaries are created lazily the first time a chart, or a
                        // section within a chart, is seen, so every stored chart has at least one
                        // section and every section at least one property.
                        if (!chartPropertyValuesDictionary[chartPropertyValues.ChartId].ContainsKey(chartPropertyValues.SectionId))
                        {
                            chartPropertyValuesDictionary[chartPropertyValues.ChartId].Add(chartPropertyValues.SectionId, new Dictionary<string, ChartPropertyValues>());
                        }
                        // Only the first row is stored for each chart, section and property. For
                        // example, a tenant row and then a NULL-tenant row for property "A1" under
                        // the same chart and section leave only the tenant row, because of the
                        // ORDER BY.
                        if (!chartPropertyValuesDictionary[chartPropertyValues.ChartId][chartPropertyValues.SectionId].ContainsKey(chartPropertyValues.Property.PropertyId))
                        {
                            chartPropertyValuesDictionary[chartPropertyValues.ChartId][chartPropertyValues.SectionId].Add(chartPropertyValues.Property.PropertyId, chartPropertyValues);
                        }
                    }
                }
                return chartPropertyValuesDictionary;
            }
            finally
            {
                // Elevation is cleared first, then the reader is closed. The reader is closed only
                // if ExecuteReader returned one; it stays null if that call or the DBAccess
                // constructor threw.
                Context.ClearPrivilegeElevation();
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the chart property values.
        /// </summary>
        /// <param name="chartId">The chart id.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, ChartPropertyValues>> GetChartPropertyValues(string chartId, string tenantId)
        {
            // Uses the same columns and joins as GetChartsProperties, for a single chart. The
            // result has no chart level and is keyed only by section and property.
            StringBuilder selectQuery = new StringBuilder();
            selectQuery.Append("SELECT ChartPropertyValues.ChartPropertyValues_ChartId,ChartPropertyValues.ChartPropertyValues_SectionPropertyId,ChartPropertyValues.ChartPropertyValues_Value, ");
            selectQuery.Append("ChartPropertyValues.ChartPropertyValues_TenantId,ChartProperty.ChartProperty_Id,ChartSections.ChartSections_Id,ChartProperty.ChartProperty_PropertyName,ChartSections.ChartSections_SectionName");
            selectQuery.Append(" FROM ChartPropertyValues ");
            selectQuery.Append(" INNER JOIN ChartSectionProperties ON ChartPropertyValues.ChartPropertyValues_SectionPropertyId= ChartSectionProperties.ChartSectionProperties_Id ");
            selectQuery.Append(" INNER JOIN ChartProperty ON ChartSectionProperties.ChartSectionProperties_PropertyId = ChartProperty.ChartProperty_Id ");
            selectQuery.Append(" INNER JOIN ChartSections ON ChartSectionProperties.ChartSectionProperties_SectionId = ChartSections.ChartSections_Id ");
            
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName()) { SelectCondition = selectQuery };
            selectQuery = new StringBuilder();
            // The chart test matches this chart's id or NULL. A null chartId never satisfies '=',
            // so in that case only the NULL-chart rows come back.
            selectQuery.Append(" (ChartPropertyValues.ChartPropertyValues_ChartId IS NULL OR ChartPropertyValues.ChartPropertyValues_ChartId=@chartID) ");
            // Unlike GetChartsProperties, only the value row's tenant is tested here, not the
            // tenant of the mapping row.
            selectQuery.Append(" AND (ChartPropertyValues.ChartPropertyValues_TenantId IS NULL OR ChartPropertyValues.ChartPropertyValues_TenantId=@tenantId) ");
            selectQuery.Append(" AND ChartProperty.ChartProperty_Status=@status AND ChartPropertyValues.ChartPropertyValues_Status =@status ");
            selectQuery.Append(" AND ChartSections.ChartSections_Status=@status ");
            // The descending tenant order puts the caller's tenant rows before NULL-tenant rows in
            // each section, so the first-wins loop below prefers them.
            selectQuery.Append(" ORDER BY ChartSections.ChartSections_SectionName DESC,ChartPropertyValues.ChartPropertyValues_TenantId DESC ");
            fetchQuery.FilterCondition = selectQuery;
            fetchQuery.AddParameter("@chartID", chartId);
            fetchQuery.AddParameter("@tenantId", tenantId);
            fetchQuery.AddParameter("@status", true);
            System.Data.IDataReader dataReader = null;
            try
            {
                DBAccess dbaccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                dataReader = dbaccess.ExecuteReader(fetchQuery);

                // Keys are the upper-cased section id and then the upper-cased property id.
                // Chart-specific and NULL-chart rows share these keys. When both exist with the
                // same tenant, the one that wins is the one the database returns first, because
                // chart id is not part of the ORDER BY.
                Dictionary<string, Dictionary<string, ChartPropertyValues>> chartPropertyValuesDictionary =
                    new Dictionary<string, Dictionary<string, ChartPropertyValues>>();
                while (dataReader.Read())
                {
                    ChartPropertyValues chartPropertyValues = GetChartPropertyValuesFromReader(dataReader);
                    // The mapper has already upper-cased these ids on the nested objects. The
                    // dictionary keys below are read from Property and Sections, not from the flat
                    // SectionId and PropertyId fields.
                    chartPropertyValues.Property.PropertyId = chartPropertyValues.Property.PropertyId.ToUpperInvariant();
                    chartPropertyValues.Sections.SectionId = chartPropertyValues.Sections.SectionId.ToUpperInvariant();
                    if (!chartPropertyValuesDictionary.ContainsKey(chartPropertyValues.Sections.SectionId))
                    {
                        chartPropertyValuesDictionary.Add(chartPropertyValues.Sections.SectionId, new Dictionary<string, ChartPropertyValues>());
                    }
                    if (!chartPropertyValuesDictionary[chartPropertyValues.Sections.SectionId].ContainsKey(chartPropertyValues.Property.PropertyId))
                    {
                        chartPropertyValuesDictionary[chartPropertyValues.Sections.SectionId].Add(chartPropertyValues.Property.PropertyId, chartPropertyValues);
                    }
                }
                return chartPropertyValuesDictionary;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Gets all chart properties.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, ChartProperty> GetAllChartProperties()
        {
            // A null id list means no IN clause, so this returns every property whose status is
            // true.
            return GetAllChartProperties(null);
        }

        /// <summary>
        /// Gets all chart properties.
        /// </summary>
        /// <param name="propertyId">The property id.</param>
        /// <returns></returns>
        public Dictionary<string, ChartProperty> GetAllChartProperties(string[] propertyId)
        {
            // Passes true as the status, so only active properties are returned.
            return GetAllChartProperties(propertyId, true);
        }

        /// <summary>
        /// Gets all chart properties.
        /// </summary>
        /// <param name="propertyId">The property id.</param>
        /// <param name="allChartProperties">The status of the properties to get.</param>
        /// <returns></returns>
        public Dictionary<string, ChartProperty> GetAllChartProperties(string[] propertyId, bool allChartProperties)
        {
            // The bool is bound to @status, so true returns only active properties and false
            // returns only inactive ones. Every call filters on exactly one status value.
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            StringBuilder selectQuery = new StringBuilder();
            selectQuery.Append("Select * from ChartProperty WHERE ");
            // A null or empty id array leaves out the IN clause entirely, so the WHERE clause is
            // just the status test. The "''" fallback of GetInClauseParameters is never reached
            // from here.
            if (propertyId != null && propertyId.Length > 0)
            {
                selectQuery.Append(" ChartProperty_Id IN (" + GetInClauseParameters(fetchQuery, "@propertyId", propertyId) + ") AND ");
            }
            selectQuery.Append(" ChartProperty_Status=@status");

            fetchQuery.SelectCondition = selectQuery;
            fetchQuery.AddParameter("@status", allChartProperties);
            System.Data.IDataReader dataReader = null;
            try
            {
                DBAccess dbaccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                dataReader = dbaccess.ExecuteReader(fetchQuery);

                Dictionary<string, ChartProperty> chartPropertyDictionary =
                    new Dictionary<string, ChartProperty>();
                while (dataReader.Read())
                {
                    // Results are keyed by PropertyId exactly as stored, without the upper-casing
                    // the value queries apply.
                    ChartProperty chartProperty = GetChartPropertiesFromReader(dataReader);
                    if (!chartPropertyDictionary.ContainsKey(chartProperty.PropertyId))
                    {
                        chartPropertyDictionary.Add(chartProperty.PropertyId, chartProperty);
                    }
                }
                return chartPropertyDictionary;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the chart properties from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        private static ChartProperty GetChartPropertiesFromReader(System.Data.IDataReader dataReader)
        {
            // Returns null only for a null or closed reader. Every column is read by name, which
            // works because the callers select *. Dates and booleans go through ToString and
            // Convert, so dates are parsed using the current culture. A NULL UpdatedBy becomes
            // null and a NULL UpdatedOn becomes DateTime.MinValue. A NULL AddedOn would reach
            // Convert.ToDateTime as an empty string, which throws FormatException.
            if (dataReader == null || dataReader.IsClosed)
            {
                return null;
            }
            return new ChartProperty
            {
                AddedBy = dataReader["ChartProperty_AddedBy"].ToString(),
                AddedOn = Convert.ToDateTime(dataReader["ChartProperty_AddedOn"].ToString()),
                PropertyId = dataReader["ChartProperty_Id"].ToString(),
                PropertyName = dataReader["ChartProperty_PropertyName"].ToString(),
                Status = Convert.ToBoolean(dataReader["ChartProperty_Status"].ToString()),
                UpdatedBy = dataReader["ChartProperty_UpdatedBy"] is DBNull ? null : dataReader["ChartProperty_UpdatedBy"].ToString(),
                UpdatedOn = dataReader["ChartProperty_UpdatedOn"] is DBNull ? DateTime.MinValue : Convert.ToDateTime(dataReader["ChartProperty_UpdatedOn"].ToString())
            };
        }

        /// <summary>
        /// Adds the chart property.
        /// </summary>
        /// <param name="chartProperty">The chart property.</param>
        /// <returns></returns>
        public string AddChartProperty(ChartProperty chartProperty)
        {
            StringBuilder insertQuery = new StringBuilder();
            insertQuery.Append("INSERT INTO ChartProperty(ChartProperty_PropertyName, ChartProperty_AddedBy, ChartProperty_AddedOn,ChartProperty_Status) OUTPUT Inserted.ChartProperty_Id VALUES (@name,@addedby,@addedon,@status)");

            // The OUTPUT Inserted.ChartProperty_Id clause is carried inside the Columns text.
            // InsertAndReturnGUID is told to read that same column, so the new id is generated by
            // the database and returned as a string. Only the name, creator, creation time and
            // status are written.
            InsertQuery insertQueryobject = new InsertQuery(GetConnectionStringName());
            insertQueryobject.Columns = new StringBuilder(" (ChartProperty_PropertyName, ChartProperty_AddedBy, ChartProperty_AddedOn,ChartProperty_Status) OUTPUT Inserted.ChartProperty_Id ");
            insertQueryobject.Values = new StringBuilder(" (@name,@addedby,@addedon,@status) ");
            insertQueryobject.PrimaryTableName = "ChartProperty";
            insertQueryobject.AddParameter("@name", chartProperty.PropertyName);
            insertQueryobject.AddParameter("@addedby", chartProperty.AddedBy);
            insertQueryobject.AddParameter("@addedon", chartProperty.AddedOn);
            insertQueryobject.AddParameter("@status", chartProperty.Status);
            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                return dbAccess.InsertAndReturnGUID(insertQueryobject, "ChartProperty_Id");
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Updates the chart property.
        /// </summary>
        /// <param name="chartProperty">The chart property.</param>
        public void UpdateChartProperty(ChartProperty chartProperty)
        {
            StringBuilder updateQuery = new StringBuilder();
            // Only the name and the update stamp change. Status and the added-by fields keep their
            // stored values.
            updateQuery.Append("UPDATE ChartProperty SET ChartProperty_PropertyName = @name,ChartProperty_UpdatedBy=@updatedby,ChartProperty_UpdatedOn=@updatedon ");

            UpdateQuery updateQueryObject = new UpdateQuery(GetConnectionStringName());
            updateQueryObject.Query = updateQuery;
            updateQueryObject.Condition = new StringBuilder(" ChartProperty_Id=@pid ");
            // The row is identified by PropertyId alone. Whatever Status the model carries is not
            // sent.
            updateQueryObject.AddParameter("@pid", chartProperty.PropertyId);

            updateQueryObject.AddParameter("@name", chartProperty.PropertyName);
            updateQueryObject.AddParameter("@updatedby", chartProperty.UpdatedBy);
            updateQueryObject.AddParameter("@updatedon", chartProperty.UpdatedOn);
            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();

                // Zero affected rows means no property has that id. This is reported as an
                // ArgumentException that names the property.
                if (dbAccess.ExecuteNonQuery(updateQueryObject) < 1)
                {
                    throw new ArgumentException(string.Format("Excpetion Occured While Saving Chart Properties for {0}", chartProperty.PropertyName));
                }
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Deletes the chart property.
        /// </summary>
        /// <param name="propertyId">The property id.</param>
        public void DeleteChartProperty(string propertyId)
        {
            StringBuilder deleteQuery = new StringBuilder();
            // The DELETE text is run through an UpdateQuery with the same Query-plus-Condition
            // shape used by the updates. The condition limits it to a single property id.
            deleteQuery.Append("DELETE FROM ChartProperty ");


            UpdateQuery updateQueryObject = new UpdateQuery(GetConnectionStringName());
            updateQueryObject.Query = deleteQuery;
            updateQueryObject.Condition = new StringBuilder("  ChartProperty_Id=@pid ");
            updateQueryObject.AddParameter("@pid", propertyId);

            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();

                // Zero affected rows, meaning no property with that id, raises an
                // ArgumentException that carries the id.
                if (dbAccess.ExecuteNonQuery(updateQueryObject) < 1)
                {
                    throw new ArgumentException(string.Format("Excpetion Occured While Deleting the Chart Properties for {0}", propertyId));
                }
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }



        /// <summary>
        /// Adds the chart property values.
        /// </summary>
        /// <param name="chartPropertyValues">The chart property values.</param>
        public void AddChartPropertyValues(ChartPropertyValues chartPropertyValues)
        {
            // Inserts one value row for a section-property mapping. A null or empty ChartId is
            // stored as NULL, which makes the row one that the chart queries return for any chart
            // id.
            InsertQuery insertQuery = new InsertQuery(GetConnectionStringName());
            insertQuery.Columns = new StringBuilder("  (ChartPropertyValues_ChartId, ChartPropertyValues_SectionPropertyId,ChartPropertyValues_Value, ");
            insertQuery.Columns.Append(" ChartPropertyValues_TenantId, ChartPropertyValues_AddedBy,ChartPropertyValues_AddedOn,ChartPropertyValues_Status) ");

            insertQuery.Values = new StringBuilder(" (@chartid,@sectionpropertyid,@value,@tenantId,@addedby,@addedon,@status) ");
            insertQuery.PrimaryTableName = "ChartPropertyValues";
            if (String.IsNullOrEmpty(chartPropertyValues.ChartId))
            {
                insertQuery.AddParameter("@chartid", DBNull.Value);
            }
            else
            {
                insertQuery.AddParameter("@chartid", chartPropertyValues.ChartId);
            }

            // TenantId becomes NULL only when it is null. An empty string is stored as an empty
            // string. UpdateChartPropertyValues turns both null and empty into NULL.
            if (chartPropertyValues.TenantId == null)
            {
                insertQuery.AddParameter("@tenantId", DBNull.Value);
            }
            else
            {
                insertQuery.AddParameter("@tenantId", chartPropertyValues.TenantId);
            }

            // SectionPropertyId is the ChartSectionProperties_Id of the mapping created by
            // MapPropertyToSection. The read queries join on it.
            insertQuery.AddParameter("@sectionpropertyid", chartPropertyValues.SectionPropertyId);
            insertQuery.AddParameter("@value", chartPropertyValues.PropertyValue);
            insertQuery.AddParameter("@addedby", chartPropertyValues.AddedBy);
            insertQuery.AddParameter("@addedon", chartPropertyValues.AddedOn);
            insertQuery.AddParameter("@status", chartPropertyValues.Status);
            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                dbAccess.ExecuteNonQuery(insertQuery);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Updates the chart property values.
        /// </summary>
        /// <param name="chartPropertyValues">The chart property values.</param>
        public void UpdateChartPropertyValues(ChartPropertyValues chartPropertyValues)
        {
            // Only the value and the update stamp change. Status is neither set nor tested, so an
            // inactive row can still be updated.
            StringBuilder updateSection = new StringBuilder();
            updateSection.Append("UPDATE ChartPropertyValues SET ChartPropertyValues_Value=@value, ChartPropertyValues_UpdatedBy=@updatedby ");
            updateSection.Append(", ChartPropertyValues_UpdatedOn=@updatedon ");
            StringBuilder condition = new StringBuilder();
            // The row is found by mapping id plus chart and tenant. The '@x IS NULL AND column IS
            // NULL' branches let a NULL parameter match a NULL column, which plain '=' never does.
            // For example, ChartId "" is sent as DBNull and then matches the row stored with a
            // NULL chart id.
            condition.Append(" ChartPropertyValues_SectionPropertyId=@sectionpropertyid ");
            condition.Append(" AND (ChartPropertyValues_TenantId=@tenantid OR (@tenantid IS NULL AND ChartPropertyValues_TenantId IS NULL))");
            condition.Append(" AND (ChartPropertyValues_ChartId=@chartid OR (@chartid IS NULL AND ChartPropertyValues_ChartId IS NULL))");

            UpdateQuery updateQuery = new UpdateQuery(GetConnectionStringName()) { Query = updateSection, Condition = condition };
            // Empty and null chart ids are both sent as DBNull so the NULL branch of the condition
            // applies to them.
            if (string.IsNullOrEmpty(chartPropertyValues.ChartId))
            {
                updateQuery.AddParameter("@chartid", DBNull.Value);
            }
            else
            {
                updateQuery.AddParameter("@chartid", chartPropertyValues.ChartId);
            }

            // Both null and empty TenantId are sent as DBNull, which selects the shared
            // NULL-tenant row.
            if (string.IsNullOrEmpty(chartPropertyValues.TenantId))
            {
                updateQuery.AddParameter("@tenantId", DBNull.Value);
            }
            else
            {
                updateQuery.AddParameter("@tenantId", chartPropertyValues.TenantId);
            }

            updateQuery.AddParameter("@sectionpropertyid", chartPropertyValues.SectionPropertyId);
            updateQuery.AddParameter("@value", chartPropertyValues.PropertyValue);
            updateQuery.AddParameter("@updatedby", chartPropertyValues.UpdatedBy);
            updateQuery.AddParameter("@updatedon", chartPropertyValues.UpdatedOn);

            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                // Zero affected rows means no value row matched that mapping, chart and tenant
                // combination, and raises an ArgumentException naming the chart id.
                if (dbAccess.ExecuteNonQuery(updateQuery) < 1)
                {
                    throw new ArgumentException(string.Format("Exception while updating the Chart ChartType values for the chart :{0}", chartPropertyValues.ChartId));
                }

            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Deletes the chart property values.
        /// </summary>
        /// <param name="chartId">The chart id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public int DeleteChartPropertyValues(string chartId, string tenantId)
        {
            // Deletes the value rows for one chart and tenant and returns how many were removed.
            // No match returns 0 rather than throwing, unlike the other delete methods.
            StringBuilder deleteDataBase = new StringBuilder();
            deleteDataBase.Append("DELETE FROM ChartPropertyValues ");


            StringBuilder deleteDataBaseCondition = new StringBuilder();
            // Both the EXISTS test and the outer condition compare with '=', so rows whose chart
            // or tenant id is NULL are never deleted by this method.
            deleteDataBaseCondition.Append("  EXISTS(SELECT * FROM  ChartPropertyValues ");
            deleteDataBaseCondition.Append("WHERE ChartPropertyValues_ChartId=@chartid AND ChartPropertyValues_TenantId=@tenantid) AND ");
            deleteDataBaseCondition.Append("ChartPropertyValues_ChartId=@chartid AND ChartPropertyValues_TenantId=@tenantid ");
            DeleteQuery sectionQuery = new DeleteQuery(GetConnectionStringName());
            sectionQuery.Query = deleteDataBase;
            sectionQuery.Condition = deleteDataBaseCondition;
            sectionQuery.AddParameter("@chartid", chartId);
            sectionQuery.AddParameter("@tenantid", tenantId);

            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                // The affected-row count from ExecuteNonQuery is returned directly to the caller.
                return dbAccess.ExecuteNonQuery(sectionQuery);
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Deactivates the chart property values.
        /// </summary>
        /// <param name="chartId">The chart id.</param>
        /// <param name="tenantId">The tenant id.</param>
        public void DeactivateChartPropertyValues(string chartId, string tenantId)
        {
            // Performs a soft delete by setting status to false and stamping the current user and
            // local time. The read queries bind @status to true, so these rows drop out of them
            // while staying in the table.
            StringBuilder updateDataBase = new StringBuilder();
            updateDataBase.Append("UPDATE ChartPropertyValues SET ChartPropertyValues_UpdatedBy=@updatedby,ChartPropertyValues_UpdatedOn=@updatedon, ");
            updateDataBase.Append("ChartPropertyValues_Status=@status ");
            // The condition uses plain '=', so value rows shared through a NULL chart or tenant id
            // are not deactivated here.
            UpdateQuery sectionQuery = new UpdateQuery(GetConnectionStringName()) { Query = updateDataBase, Condition = new StringBuilder(" ChartPropertyValues_ChartId=@chartid AND ChartPropertyValues_TenantId=@tenantid") };
            sectionQuery.AddParameter("@updatedby", UserIdentity.UserId);
            sectionQuery.AddParameter("@updatedon", DateTime.Now);
            sectionQuery.AddParameter("@status", false);
            sectionQuery.AddParameter("@chartid", chartId);
            sectionQuery.AddParameter("@tenantid", tenantId);

            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                // Zero affected rows, meaning no value rows exist for that chart and tenant,
                // raises an ArgumentException naming the chart.
                if (dbAccess.ExecuteNonQuery(sectionQuery) < 1)
                {
                    throw new ArgumentException(string.Format("Exception while deactivating the Chart Property Values for : {0}", chartId));
                }
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }

        }

        /// <summary>
        /// Gets all chart sections.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, ChartSections> GetAllChartSections()
        {
            // A null id list means no IN clause, so this returns every section whose status is
            // true.
            return GetAllChartSections(null);
        }

        /// <summary>
        /// Gets all chart sections.
        /// </summary>
        /// <param name="sectionId">The section id.</param>
        /// <returns></returns>
        public Dictionary<string, ChartSections> GetAllChartSections(string[] sectionId)
        {
            // Passes true as the status, so only active sections are returned.
            return GetAllChartSections(sectionId, true);
        }

        /// <summary>
        /// Gets all chart sections.
        /// </summary>
        /// <param name="sectionId">The section id.</param>
        /// <param name="allSections">The status of the sections to get.</param>
        /// <returns></returns>
        public Dictionary<string, ChartSections> GetAllChartSections(string[] sectionId, bool allSections)
        {
            // The bool is bound to @status, so true returns only active sections and false returns
            // only inactive ones. A null or empty id array leaves out the IN clause.
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            StringBuilder selectQuery = new StringBuilder();
            selectQuery.Append("Select * from ChartSections WHERE ");
            if (sectionId != null && sectionId.Length > 0)
            {
                selectQuery.Append("ChartSections_Id IN (" + GetInClauseParameters(fetchQuery, "@sectionId", sectionId) + ") AND ");
            }
            selectQuery.Append(" ChartSections_Status=@status");

            fetchQuery.SelectCondition = selectQuery;
            fetchQuery.AddParameter("@status", allSections);
            System.Data.IDataReader dataReader = null;
            try
            {
                DBAccess dbaccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                dataReader = dbaccess.ExecuteReader(fetchQuery);

                Dictionary<string, ChartSections> chartsSections =
                    new Dictionary<string, ChartSections>();
                while (dataReader.Read())
                {
                    // Results are keyed by SectionId exactly as stored. If a duplicate id appears,
                    // only its first row is kept.
                    ChartSections chartSections = GetChartSectionsFromReader(dataReader);
                    if (!chartsSections.ContainsKey(chartSections.SectionId))
                    {
                        chartsSections.Add(chartSections.SectionId, chartSections);
                    }
                }
                return chartsSections;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }

        /// <summary>
        /// Gets the chart sections from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        private static ChartSections GetChartSectionsFromReader(System.Data.IDataReader dataReader)
        {
            // Returns null only for a null or closed reader. It reads every ChartSections column
            // by name, as selected by the callers' "ChartSections.*" or "*". NULL update fields
            // become null and DateTime.MinValue. Dates are parsed from their string form with the
            // current culture.
            if (dataReader == null || dataReader.IsClosed)
            {
                return null;
            }
            return new ChartSections
            {
                SectionId = dataReader["ChartSections_Id"].ToString(),
                AddedBy = dataReader["ChartSections_AddedBy"].ToString(),
                AddedOn = Convert.ToDateTime(dataReader["ChartSections_AddedOn"].ToString()),
                SectionName = dataReader["ChartSections_SectionName"].ToString(),
                Status = Convert.ToBoolean(dataReader["ChartSections_Status"].ToString()),
                UpdatedBy = dataReader["ChartSections_UpdatedBy"] is DBNull ? null : dataReader["ChartSections_UpdatedBy"].ToString(),
                UpdatedOn = dataReader["ChartSections_UpdatedOn"] is DBNull ? DateTime.MinValue : Convert.ToDateTime(dataReader["ChartSections_UpdatedOn"].ToString())
            };
        }

        /// <summary>
        /// Adds the chart section.
        /// </summary>
        /// <param name="chartSections">The chart sections.</param>
        /// <returns></returns>
        public string AddChartSection(ChartSections chartSections)
        {
            StringBuilder insertQuery = new StringBuilder();
            insertQuery.Append("INSERT INTO ChartSections (ChartSections_SectionName,ChartSections_AddedBy,ChartSections_AddedOn,ChartSections_Status) OUTPUT Inserted.ChartSections_Id VALUES (@name,@addedby,@addedon,@status)");

            // Same pattern as AddChartProperty: OUTPUT Inserted.ChartSections_Id sits in the
            // Columns text, and InsertAndReturnGUID reads that column to return the new section id
            // as a string.
            InsertQuery insertDataBase = new InsertQuery(GetConnectionStringName());
            insertDataBase.Columns = new StringBuilder(" (ChartSections_SectionName,ChartSections_AddedBy,ChartSections_AddedOn,ChartSections_Status) OUTPUT Inserted.ChartSections_Id ");
            insertDataBase.Values = new StringBuilder(" (@name,@addedby,@addedon,@status) ");
            insertDataBase.PrimaryTableName = "ChartSections";
            insertDataBase.AddParameter("@name", chartSections.SectionName);
            insertDataBase.AddParameter("@addedby", chartSections.AddedBy);
            insertDataBase.AddParameter("@addedon", chartSections.AddedOn);
            insertDataBase.AddParameter("@status", chartSections.Status);
            try
            {
                DBAccess sectionAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                return sectionAccess.InsertAndReturnGUID(insertDataBase, "ChartSections_Id");
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Updates the chart section.
        /// </summary>
        /// <param name="chartSections">The chart sections.</param>
        public void UpdateChartSection(ChartSections chartSections)
        {
            StringBuilder updateQuery = new StringBuilder();
            // Only the name and the update stamp change. The section is identified by SectionId.
            updateQuery.Append("UPDATE ChartSections SET ChartSections_SectionName=@name,ChartSections_UpdatedBy=@updatedby,ChartSections_UpdatedOn=@updatedon ");

            UpdateQuery updateQueryObject = new UpdateQuery(GetConnectionStringName());
            updateQueryObject.Query = updateQuery;
            updateQueryObject.Condition = new StringBuilder(" ChartSections_Id=@csid ");
            updateQueryObject.AddParameter("@csid", chartSections.SectionId);

            updateQueryObject.AddParameter("@name", chartSections.SectionName);
            updateQueryObject.AddParameter("@updatedby", chartSections.UpdatedBy);
            updateQueryObject.AddParameter("@updatedon", chartSections.UpdatedOn);
            try
            {
                DBAccess updateAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                // Zero affected rows means no section has that id. This is reported with the
                // section name.
                if (updateAccess.ExecuteNonQuery(updateQueryObject) < 1)
                {
                    throw new ArgumentException(string.Format("Excpetion Occured While Updating Chart Section Data for {0}", chartSections.SectionName));
                }
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Deletes the chart section.
        /// </summary>
        /// <param name="sectionId">The section id.</param>
        public void DeleteChartSection(string sectionId)
        {
            StringBuilder deleteQuery = new StringBuilder();
            // The DELETE is run through an UpdateQuery with a condition on one section id, as
            // DeleteChartProperty does.
            deleteQuery.Append("DELETE FROM ChartSections ");


            UpdateQuery updateQueryObject = new UpdateQuery(GetConnectionStringName());
            updateQueryObject.Query = deleteQuery;
            updateQueryObject.Condition = new StringBuilder(" ChartSections_Id=@csid ");
            updateQueryObject.AddParameter("@csid", sectionId);

            try
            {
                DBAccess dbaccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();

                // Zero affected rows raises an ArgumentException carrying the section id.
                if (dbaccess.ExecuteNonQuery(updateQueryObject) < 1)
                {
                    throw new ArgumentException(string.Format("Exception occurred while deleting the chart sections for {0}", sectionId));
                }
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Maps the property to section.
        /// </summary>
        /// <param name="chartSectionProperties">The chart section properties.</param>
        public void MapPropertyToSection(ChartSectionProperties chartSectionProperties)
        {
            // Inserts a mapping row that links one property to one section for a tenant. Value
            // rows later point at this mapping's id through SectionPropertyId. Only the ids are
            // read from the nested Properties and Section objects; the names are used only in the
            // error message.
            StringBuilder insertQuery = new StringBuilder();
            insertQuery.Append(" (ChartSectionProperties_PropertyId,ChartSectionProperties_SectionId, ");
            insertQuery.Append("ChartSectionProperties_TenantId, ChartSectionProperties_AddedBy, ChartSectionProperties_AddedOn, ");
            insertQuery.Append("ChartSectionProperties_Status) ");


            InsertQuery addQuery = new InsertQuery(GetConnectionStringName());
            addQuery.Columns = insertQuery;
            addQuery.Values = new StringBuilder(" (@propertyId,@sectionid,@tenantid,@addedby,@addedon,@status) ");
            addQuery.PrimaryTableName = "ChartSectionProperties";
            addQuery.AddParameter("@propertyId", chartSectionProperties.Properties.PropertyId);
            addQuery.AddParameter("@sectionid", chartSectionProperties.Section.SectionId);
            // TenantId is passed exactly as given, without the conversion to DBNull that the value
            // methods apply.
            addQuery.AddParameter("@tenantid", chartSectionProperties.TenantId);
            addQuery.AddParameter("@addedby", chartSectionProperties.AddedBy);
            addQuery.AddParameter("@addedon", chartSectionProperties.AddedOn);
            addQuery.AddParameter("@status", chartSectionProperties.Status);
            try
            {
                DBAccess dbAccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                // Zero affected rows raises an ArgumentException naming the property and the
                // section.
                if (dbAccess.ExecuteNonQuery(addQuery) < 1)
                {
                    throw new ArgumentException(string.Format("Exception While Saving the {0} Properties for the section : {1}", chartSectionProperties.Properties.PropertyName, chartSectionProperties.Section.SectionName));
                }
            }
            finally
            {
                Context.ClearPrivilegeElevation();
            }
        }

        /// <summary>
        /// Gets the chart section properties.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public Dictionary<string, ChartSectionProperties> GetChartSectionProperties(string tenantId)
        {
            // Selects the mapping columns plus the name and id of the linked section and property.
            // The filter uses only '=', so mappings with a NULL tenant are not included.
            StringBuilder selectQuery = new StringBuilder();
            selectQuery.Append("SELECT ChartSectionProperties.*,ChartSections.ChartSections_Id,ChartSections.ChartSections_SectionName,ChartProperty.ChartProperty_Id, ");
            selectQuery.Append("ChartProperty.ChartProperty_PropertyName FROM ChartSectionProperties ");
            selectQuery.Append(" INNER JOIN ChartSections ON ChartSectionProperties.ChartSectionProperties_SectionId = ChartSections.ChartSections_Id ");
            selectQuery.Append(" INNER JOIN ChartProperty ON ChartSectionProperties.ChartSectionProperties_PropertyId = ChartProperty.ChartProperty_Id ");
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName()) { SelectCondition = selectQuery };
            selectQuery = new StringBuilder();
            selectQuery.Append(" ChartSectionProperties_TenantId=@tenantId AND ChartSectionProperties_Status=@status");
            fetchQuery.FilterCondition = selectQuery;
            fetchQuery.AddParameter("@status", true);
            fetchQuery.AddParameter("@tenantId", tenantId);

            // Execution and mapping are left to FetchChartSectionPropertiesFromQuery, which is
            // shared with the chart-specific overload.
            return FetchChartSectionPropertiesFromQuery(fetchQuery);
        }

        /// <summary>
        /// Fetches the chart section properties from query.
        /// </summary>
        /// <param name="fetchQuery">The fetch query.</param>
        /// <returns></returns>
        private static Dictionary<string, ChartSectionProperties> FetchChartSectionPropertiesFromQuery(FetchQuery fetchQuery)
        {
            // Runs a fully prepared FetchQuery under elevation, maps each row with
            // ReadChartSectionPropertyFromReader, and closes the reader in finally. The caller
            // must have set SelectCondition, FilterCondition and every parameter beforehand.
            System.Data.IDataReader dataReader = null;
            try
            {
                DBAccess dbaccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                dataReader = dbaccess.ExecuteReader(fetchQuery);
                Dictionary<string, ChartSectionProperties> chartSectionProperties =
                    new Dictionary<string, ChartSectionProperties>();
                while (dataReader.Read())
                {
                    ChartSectionProperties chartSectionProperty = ReadChartSectionPropertyFromReader(dataReader);
                    // The result is keyed by section id, so it holds one mapping per section. For
                    // example, if properties P1 and P2 are both mapped to section S, only the
                    // first row returned is kept. The queries have no ORDER BY, so which row that
                    // is depends on the database.
                    if (chartSectionProperty != null && !chartSectionProperties.ContainsKey(chartSectionProperty.Section.SectionId))
                    {
                        chartSectionProperties.Add(chartSectionProperty.Section.SectionId, chartSectionProperty);
                    }
                }
                return chartSectionProperties;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }

        }

        /// <summary>
        /// Reads the chart section property from reader.
        /// </summary>
        /// <param name="dataReader">The data reader.</param>
        /// <returns></returns>
        private static ChartSectionProperties ReadChartSectionPropertyFromReader(System.Data.IDataReader dataReader)
        {
            // Returns null only for a null or closed reader. A NULL tenant reads as an empty
            // string. The nested Section and Properties objects are filled with only their id and
            // name, so their other fields keep their defaults.
            if (dataReader == null || dataReader.IsClosed)
            {
                return null;
            }
            return new ChartSectionProperties
            {
                AddedBy = dataReader["ChartSectionProperties_AddedBy"].ToString(),
                AddedOn = Convert.ToDateTime(dataReader["ChartSectionProperties_AddedOn"].ToString()),
                SectionPropertyId = dataReader["ChartSectionProperties_Id"].ToString(),
                Status = Convert.ToBoolean(dataReader["ChartSectionProperties_Status"].ToString()),
                TenantId = dataReader["ChartSectionProperties_TenantId"].ToString(),
                UpdatedBy = dataReader["ChartSectionProperties_UpdatedBy"] is DBNull ? null : dataReader["ChartSectionProperties_UpdatedBy"].ToString(),
                UpdatedOn = dataReader["ChartSectionProperties_UpdatedOn"] is DBNull ? DateTime.MinValue : Convert.ToDateTime(dataReader["ChartSectionProperties_UpdatedOn"].ToString()),
                Section = new ChartSections
                {
                    SectionId = dataReader["ChartSections_Id"].ToString(),
                    SectionName = dataReader["ChartSections_SectionName"].ToString()
                },
                Properties = new ChartProperty
                {
                    PropertyId = dataReader["ChartProperty_Id"].ToString(),
                    PropertyName = dataReader["ChartProperty_PropertyName"].ToString(),
                }
            };
        }

        /// <summary>
        /// Gets the chart property values from reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns></returns>
        private static ChartPropertyValues GetChartPropertyValuesFromReader(System.Data.IDataReader reader)
        {
            // Returns null only for a null or closed reader. A NULL chart or tenant id comes out
            // as an empty string through DBNull.ToString.
            if (reader == null || reader.IsClosed)
            {
                return null;
            }
            // The flat PropertyId and SectionId keep the database's casing. GetChartsProperties
            // keys its chart and section levels on these flat values.
            ChartPropertyValues chartPropertyValues = new ChartPropertyValues
            {
                ChartId = reader["ChartPropertyValues_ChartId"].ToString(),
                SectionPropertyId = reader["ChartPropertyValues_SectionPropertyId"].ToString(),
                TenantId = reader["ChartPropertyValues_TenantId"].ToString(),
                PropertyValue = reader["ChartPropertyValues_Value"].ToString(),
                PropertyId = reader["ChartProperty_Id"].ToString(),
                SectionId = reader["ChartSections_Id"].ToString(),
            };
            // The nested Property and Sections copies carry upper-cased ids. Dictionary keys use
            // ordinal, case-sensitive comparison by default, so upper-casing keeps lookups on
            // these ids consistent however the database returns their case.
            chartPropertyValues.Property = new ChartProperty
            {
                PropertyId = chartPropertyValues.PropertyId.ToUpperInvariant(),
                PropertyName = reader["ChartProperty_PropertyName"].ToString(),
            };
            chartPropertyValues.Sections = new ChartSections
            {
                SectionId = chartPropertyValues.SectionId.ToUpperInvariant(),
                SectionName = reader["ChartSections_SectionName"].ToString(),
            };
            return chartPropertyValues;

        }

        /// <summary>
        /// Adds one parameter per value to the query and returns the parameter list for an IN clause.
        /// </summary>
        /// <param name="fetchQuery">The fetch query.</param>
        /// <param name="parameterPrefix">The parameter name prefix.</param>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        private static string GetInClauseParameters(FetchQuery fetchQuery, string parameterPrefix, string[] values)
        {
            // A null or empty array adds no parameters and returns '', so the caller's SQL becomes
            // IN (''), which is still valid.
            if (values == null || values.Length == 0)
            {
                return "''";
            }
            string[] parameterNames = new string[values.Length];
            for (int index = 0; index < values.Length; index++)
            {
                // Names are the prefix plus the element's index. For example, prefix "@chartId"
                // with values {"a", "b"} adds @chartId0="a" and @chartId1="b" and returns
                // "@chartId0,@chartId1". A null element is bound as an empty string.
                parameterNames[index] = parameterPrefix + index;
                fetchQuery.AddParameter(parameterNames[index], values[index] ?? string.Empty);
            }
            return string.Join(",", parameterNames);
        }

        /// <summary>
        /// Gets the name of the connection string.
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionStringName()
        {
            // Every query and every DBAccess in this class uses this one connection string name.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// Returns active mappings for a chart and tenant. Because it joins value rows, a mapping
        /// appears only if it has at least one value row for this chart or for a NULL chart.
        /// Mappings with a NULL tenant are included, and the status of the value rows is not
        /// tested.
        /// </summary>
        public Dictionary<string, ChartSectionProperties> GetChartSectionProperties(string chartId, string tenantId)
        {
            StringBuilder selectQuery = new StringBuilder();
            selectQuery.Append("SELECT ChartPropertyValues.ChartPropertyValues_ChartId, ChartSectionProperties.*,ChartSections.ChartSections_Id, ");
            selectQuery.Append("ChartSections.ChartSections_SectionName,ChartProperty.ChartProperty_Id, ");
            selectQuery.Append("ChartProperty.ChartProperty_PropertyName FROM ChartSectionProperties ");
            selectQuery.Append(" INNER JOIN ChartPropertyValues on ChartSectionProperties.ChartSectionProperties_Id = ChartPropertyValues.ChartPropertyValues_SectionPropertyId ");
            selectQuery.Append(" INNER JOIN ChartSections ON ChartSectionProperties.ChartSectionProperties_SectionId = ChartSections.ChartSections_Id ");
            selectQuery.Append(" INNER JOIN ChartProperty ON ChartSectionProperties.ChartSectionProperties_PropertyId = ChartProperty.ChartProperty_Id ");
            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName()) { SelectCondition = selectQuery };
            selectQuery = new StringBuilder();
            // A mapping with several matching value rows produces several result rows. The shared
            // executor collapses them to one entry per section id.
            selectQuery.Append(" (ChartPropertyValues.ChartPropertyValues_ChartId=@chartId OR ChartPropertyValues.ChartPropertyValues_ChartId IS NULL) ");
            selectQuery.Append("AND (ChartSectionProperties_TenantId IS NULL OR ChartSectionProperties_TenantId=@tenantId) AND ChartSectionProperties_Status=@status");
            fetchQuery.FilterCondition = selectQuery;
            fetchQuery.AddParameter("@status", true);
            fetchQuery.AddParameter("@tenantId", tenantId);
            fetchQuery.AddParameter("@chartId", chartId);

            return FetchChartSectionPropertiesFromQuery(fetchQuery);
        }

        /// <summary>
        /// Returns active sections that have at least one value row for exactly this chart and
        /// tenant. Value rows with a NULL chart or tenant id never match '=', so shared rows do not
        /// bring their sections in.
        /// </summary>
        public Dictionary<string, ChartSections> GetChartSections(string chartId, string tenantId)
        {
            StringBuilder selectQuery = new StringBuilder();
            selectQuery.Append("SELECT ChartSections.* FROM ChartSections ");
            selectQuery.Append(" INNER JOIN ChartSectionProperties ON ChartSections.ChartSections_Id = ChartSectionProperties.ChartSectionProperties_SectionId ");
            selectQuery.Append(" INNER JOIN  ChartPropertyValues on ChartSectionProperties_Id = ChartPropertyValues.ChartPropertyValues_SectionPropertyId ");

            FetchQuery fetchQuery = new FetchQuery(GetConnectionStringName());
            fetchQuery.SelectCondition = selectQuery;
            selectQuery = new StringBuilder();
            // Only the section's status is tested. Inactive mappings or values still count as
            // links to a section.
            selectQuery.Append(" ChartPropertyValues.ChartPropertyValues_ChartId =@chartId AND ChartPropertyValues.ChartPropertyValues_TenantId=@tenantId");
            selectQuery.Append(" AND ChartSections.ChartSections_Status=@status");
            fetchQuery.FilterCondition = selectQuery;
            fetchQuery.AddParameter("@status", true);
            fetchQuery.AddParameter("@tenantId", tenantId);
            fetchQuery.AddParameter("@chartId", chartId);
            System.Data.IDataReader dataReader = null;
            try
            {
                DBAccess dbaccess = new DBAccess(GetConnectionStringName(), UserIdentity.TenantID);
                Context.ElevatePrivilege();
                dataReader = dbaccess.ExecuteReader(fetchQuery);

                Dictionary<string, ChartSections> chartsSections =
                    new Dictionary<string, ChartSections>();
                // The joins give one row per matching value, so a section can appear many times.
                // The ContainsKey check collapses these to one entry keyed by the SectionId as
                // stored.
                while (dataReader.Read())
                {
                    ChartSections chartSections = GetChartSectionsFromReader(dataReader);
                    // Rows whose section id reads as empty are skipped and never become a
                    // dictionary key.
                    if (chartSections != null && !string.IsNullOrEmpty(chartSections.SectionId))
                    {
                        if (!chartsSections.ContainsKey(chartSections.SectionId))
                        {
                            chartsSections.Add(chartSections.SectionId, chartSections);
                        }
                    }
                }
                return chartsSections;
            }
            finally
            {
                Context.ClearPrivilegeElevation();
                if (dataReader != null)
                {
                    dataReader.Close();
                }
            }
        }
        #endregion
    }
}
