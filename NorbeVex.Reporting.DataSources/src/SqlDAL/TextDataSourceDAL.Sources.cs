/*
 * Answers the text source DAL's lookups by filtering or projecting the dictionary that
 * GetAllSources returns for one tenant, calling it once per lookup. ExecuteSource reads one source
 * through GetSource and returns its stored text. DeleteSource writes to the table directly to
 * clear the source's status flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Reporting.DataSources.Helpers;
using NorbeVex.Reporting.DataSources.Model;

namespace NorbeVex.Reporting.DataSources.SqlDAL
{
    /// <summary>
    /// The rest of the text source DAL's IDataSource members, over the tenant's active text sources.
    /// </summary>
    public partial class TextDataSourceDAL
    {
        /// <summary>
        /// Keeps only the entries whose key is in sourceIds, so ids with no match are skipped
        /// silently, and a null sourceIds throws once the filter runs.
        /// </summary>
        public Dictionary<string, IObjectSource> GetSources(List<string> sourceIds, string tenantId)
        {
            return GetAllSources(tenantId).Where(s => sourceIds.Contains(s.Key)).ToDictionary(s => s.Key, s => s.Value);
        }

        public Dictionary<string, string> GetShallowSources(string tenantId)
        {
            return GetAllSources(tenantId).ToDictionary(s => s.Key, s => s.Value.Name);
        }

        public List<string> FindSourceNames(string partialName, string tenantId)
        {
            // The match is a case-insensitive substring test, so "rep" finds "Monthly Report". An
            // empty partialName matches every name, because IndexOf returns 0.
            return GetAllSources(tenantId).Values.Select(s => s.Name).Where(n => n.IndexOf(partialName, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        public bool CheckDuplicateSourceName(string sourceName, string tenantId, string existingSourceId)
        {
            // Leaving out existingSourceId lets an edit keep its own name. A new source passes an
            // id that no stored source has, so every name match counts.
            return GetAllSources(tenantId).Values.Any(s => s.Name.Equals(sourceName, StringComparison.OrdinalIgnoreCase) && s.Id != existingSourceId);
        }

        public string ExecuteSource(string sourceId, string tenantId)
        {
            // The cast throws if GetSource returns a source of another type, while a null from
            // GetSource yields null here.
            TextSource textSource = (TextSource)GetSource(sourceId, tenantId);
            return textSource == null ? null : textSource.Content;
        }

        public int DeleteSource(string sourceId, string tenantId)
        {
            Database database = CelloDbFactory.CreateDataBase(DBHelpers.GetNorbeVexConnectionStringName);
            DbCommand command = database.DbProviderFactory.CreateCommand();

            command.CommandType = CommandType.Text;
            // This is a soft delete that matches both the id and the tenant, so another tenant's
            // row is never touched. It returns the count of affected rows, which is 0 when nothing
            // matches.
            command.CommandText = "UPDATE TextSource SET TextSource_Status = @status WHERE TextSource_Id = @id AND TextSource_TenantId = @tid";
            command.Parameters.Add(DBHelpers.GetParameter(database, "@status", false));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@id", sourceId));
            command.Parameters.Add(DBHelpers.GetParameter(database, "@tid", tenantId));
            return database.ExecuteNonQuery(command);
        }

        public Dictionary<string, IObjectSource> GetSourcesByContentId(string contentId, string tenantId)
        {
            // A text source holds its content itself and points at no source content.
            return new Dictionary<string, IObjectSource>();
        }
    }
}
