using NorbeVex.ServiceContracts.GlobalVariableManagement;

namespace NorbeVex.QueryBuilderLibrary.Services.GlobalVariables
{
    /// <summary>
    /// Gives the SQL expression for the Current Date
    /// </summary>
    public class CurrentDateGV : IGlobalVariableProvider
    {
        
        /// <summary>
        /// Gives the value
        /// </summary>
        /// <returns></returns>
        public object GetGlobalVariableValue()
        {
            // Returned as SQL text to embed in the query, not as a date value; CONVERT to date
            // drops the time part.
            return "CONVERT(date, getdate())";
        }
    }
}
