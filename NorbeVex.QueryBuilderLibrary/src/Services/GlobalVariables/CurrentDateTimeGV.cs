using NorbeVex.ServiceContracts.GlobalVariableManagement;

namespace NorbeVex.QueryBuilderLibrary.Services.GlobalVariables
{
    /// <summary>
    /// Gives the SQL expression for the current date and time
    /// </summary>
    public class CurrentDateTimeGV : IGlobalVariableProvider
    {
       
        /// <summary>
        /// Gives the Value
        /// </summary>
        /// <returns></returns>
        public object GetGlobalVariableValue()
        {
            // SQL text evaluated by the database server, so the time is the server's, not the
            // application's.
            return "GETDATE()";
        }
    }
}
