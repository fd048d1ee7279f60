using System;
using System.Collections.Generic;
using System.Data;
using NorbeVex.ExpressionBuilder.Functions;

namespace NorbeVex.ExpressionBuilder.ServiceContracts
{
    /// <summary>
    /// Interface IFunctionService
    /// </summary>
    public interface IFunctionService
    {
        /// <summary>
        /// Gets all functions list.
        /// </summary>
        /// <value>All functions.</value>
        Dictionary<string, IFunction> GetAllFunctions();

        /// <summary>
        /// Gets the functions by return type.
        /// </summary>
        /// <param name="returnDataType">Type of the return data.</param>
        /// <returns>Dictionary&lt;System.String, IFunction&gt;.</returns>
        Dictionary<string, IFunction> GetFunctionsByReturnType(SqlDbType returnDataType);

        /// <summary>
        /// Gets the function by name.
        /// </summary>
        /// <param name="functionName">Name of the function.</param>
        /// <returns>IFunction.</returns>
        IFunction GetFunctionByFunctionName(string functionName);
    }
}
