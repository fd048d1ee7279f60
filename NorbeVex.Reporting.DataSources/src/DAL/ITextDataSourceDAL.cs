namespace NorbeVex.Reporting.DataSources.DAL
{
    /// <summary>
    /// Interace for Text datasource implementations
    /// </summary>
    public interface ITextDataSourceDAL : IDataSource
    {
        /// <summary>
        /// Text sources return a single string instead of a table.
        /// </summary>
        string ExecuteSource(string sourceId, string tenantId);        
    }
}
