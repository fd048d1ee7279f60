using NorbeVex.ExpressionBuilder.Functions;
using System.Collections.Generic;
using System.Data;

namespace NorbeVex.ExpressionBuilder.ServiceContracts
{
    /// <summary>
    /// Models for expression function service
    /// </summary>
    public interface IFunctionService
    {
        /// <summary>
        /// Gets all the available functions
        /// </summary>
        Dictionary<string, IFunction> GetAllFunctions();

        /// <summary>
        /// Gets the functions by return data type
        /// </summary>
        Dictionary<string, IFunction> GetFunctionsByReturnType(SqlDbType returnDataType);

        /// <summary>
        /// Gets function by function name
        /// </summary>
        IFunction GetFunctionByFunctionName(string functionName);

    }
}
